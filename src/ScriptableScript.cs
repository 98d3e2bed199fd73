/*
 * Asset holding texture and animation descriptions plus atlas materials, with lookup of a texture
 * description by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptableScript : ScriptableObject
{
	public Dictionary<string, TextureDesc> textureD;

    public TextureDesc[] textureDescriptionArray;
    public AnimDesc[] animDescriptionArray;
    public Material atlasMaterial;
    public Material[] atlasTextureFormatToMaterial;

    public bool FindTexture( string texName )
    {
        int index = 0;
        return FindTexture( texName, out index );
    }

    /// <summary>
    /// Linear search for an exact, case-sensitive name; returns true and the first match's index,
    /// or false and -1 when nothing matches.
    /// </summary>
    public bool FindTexture( string texName, out int index )
    {
        index = -1;
        bool found = false;

        for ( int i = 0; i < textureDescriptionArray.Length; i++ )
        {
            if ( textureDescriptionArray[ i ].TextureName == texName )
            {
                found = true;
                index = i;
                break;
            }
        }
        return found;
    }
}
