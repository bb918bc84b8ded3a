/*
 * Caches Texture2D objects by name in texlist and loads each one on its first request. Most names
 * load from Resources under Graph/; names starting with '#' are unpacked from an archive through
 * GZipStorage.UnPack. The Reload methods replace the texture stored under a name that is already
 * cached. For an unknown name they only log, so Add must have run for that name first.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class TextureCtrl {

	public Hashtable texlist = new Hashtable();

	public TextureCtrl() {
	}

	public void debugTex() {
		string str = string.Empty;
		foreach (string key in texlist.Keys)
		{
			str = str + key + " |";
		}
		Debug.Log( str );
	}

	public void Reload(string texname,string filename) {

		Debug.Log("TextureCtrl Reload " + texname + " " + filename);

		if(texlist.ContainsKey(texname)==true) {

			texlist[texname] = null;
			// The entry is cleared first so that this cache no longer holds the old texture when
			// Resources.UnloadUnusedAssets runs.
			Resources.UnloadUnusedAssets();

			texlist.Remove(texname);
			
			Texture2D tex= Resources.Load("Graph/" + filename,typeof(Texture2D)) as Texture2D;
			
			// A failed load still stores null under the name, so later Add calls return that null
			// without loading again.
			texlist.Add(texname,tex);

			if( tex == null ) {
				Debug.Log("tex is null ..."+ filename);
			} else {
				Debug.Log("TextureCtrl Reload : " + filename + " " + tex.width + " " + tex.height );
			}

		} else {

			Debug.Log("tex is null");
		}
	}

	public void Reload(string texname, string aname, string filename) {

		Debug.Log("TextureCtrl Reload:" + texname + " aname:" + aname + " fname:" + filename);

		if(texlist.ContainsKey(texname)==true) {

			texlist.Remove(texname);
			// The 100 by 100 size is only a starting size; LoadImage resizes the texture to the
			// decoded image.
			Texture2D tex = new Texture2D(100,100);
			tex.LoadImage( GZipStorage.UnPack( aname, filename ) );
			texlist.Add(texname,tex);
			Debug.Log("TextureCtrl Reload : " + filename + " " + tex.width + " " + tex.height );

		} else {

			Debug.Log("tex is null @ "+ texname);
		}
	}

	public void ReloadEx(string texname,string filename,int w,int h) {

		Debug.Log("TextureCtrl ReloadEx " + texname + " " + filename);

		if(texlist.ContainsKey(texname)==true) {

			texlist[texname] = null;
			
			// If the file is missing, the entry keeps the null set just above.
			if(File.Exists(filename) == true) {

				FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
				int bytesize = (int)fs.Length;
				byte[] bytes = new byte[ bytesize ];
				fs.Read(bytes, 0, bytesize);
				fs.Close();
				
				Texture2D tex = new Texture2D(w,h);
				tex.LoadImage(bytes);
				texlist[texname] = tex;

				Debug.Log("TextureCtrl Reload : " + filename + " " + tex.width + " " + tex.height );

			} else {
				Debug.Log("FILE is not EXISTs.");
			}

		} else {

			Debug.Log("tex is null");
		}
	}

	public void ReloadTex(string texname,Texture2D tex) {

		Debug.Log("TextureCtrl ReloadTex " + texname );
		
		if(texlist.ContainsKey(texname)==true) {

			texlist[texname] = tex;
			Debug.Log("TextureCtrl Reload : " + texname + " " + tex.width + " " + tex.height );

		} else {

			Debug.Log("tex is null");
		}
	}

	public Texture2D Add(string name) {

		// An empty name returns null and is not cached.
		if( name == string.Empty ) {
			return null;
		}

		Texture2D _tex;

		if(texlist.ContainsKey(name)==true) {

			_tex = (Texture2D)texlist[name];

		} else {
			
			if (name.IndexOf ("#") == 0) {
				// A name such as "#dir/pack#img" opens Application.dataPath + "/dir/pack.nzs" and
				// unpacks "img". The archive is the part between the first and last '#', and the
				// entry is the part after the last. The cache key is the whole name.
				string filename = Application.dataPath + "/" + name.Substring (1, (name.LastIndexOf ("#") - 1)) + ".nzs";
				string fname = name.Substring (name.LastIndexOf ("#") + 1);
				
				_tex = new Texture2D (100, 100);
				_tex.LoadImage (GZipStorage.UnPack (filename, fname));
				
				texlist.Add (name, _tex);
				Debug.Log ("TextureCtrl Load from Storage : " + name + " " + _tex.width + " " + _tex.height);
			} else {
				_tex = Resources.Load ("Graph/" + name, typeof(Texture2D)) as Texture2D;

				if( _tex == null ) {
					Debug.Log("tex is null ..."+ name);
				} else {
					Debug.Log ("TextureCtrl Load : " + name + " " + _tex.width + " " + _tex.height);
				}
				texlist.Add (name, _tex);

			}
		}

		return _tex;
	}
}
