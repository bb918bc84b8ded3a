/*
 * Orders SpriteInfo objects by ascending Z, so lower Z comes first.
 */
using System.Collections;	// ArrayList

public class SortByZOrder : IComparer
{
	static SpriteInfo si1;
	static SpriteInfo si2;

	int IComparer.Compare( object a, object b )
	{
		si1 = (SpriteInfo)a;
		si2 = (SpriteInfo)b;

		return si1.Z - si2.Z;
	}
}
