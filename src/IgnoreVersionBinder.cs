using UnityEngine;
using System;
using System.Runtime.Serialization;

public class IgnoreVersionBinder : SerializationBinder
{
	public IgnoreVersionBinder() {
	}


	// 型の名前をデシリアライズに適した形式に変換する

	public override Type BindToType(string assemblyName, string typeName) {
		for (int start = typeName.IndexOf('['); start >= 0; start = typeName.IndexOf('[', start))
		{
			// Cuts from the comma to the closing bracket. For example, "List`1[[Foo, Asm,
			// Version=1]]" becomes "List`1[[Foo]]". An array's brackets ("Foo[]", "Foo[,]") have
			// no assembly name after them and are kept.
			start = typeName.IndexOf(", ", start);
			if (start < 0) break;
			int last = typeName.IndexOf(']', start);
			typeName = typeName.Remove(start, last - start);
		}
		// Returns null instead of throwing when the name does not resolve.
		return Type.GetType( typeName, false );
	}
	
}
