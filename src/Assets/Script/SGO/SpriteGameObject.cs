/*
 * Draws one atlas image on a quad and swaps that image while a frame animation plays. The atlas is
 * found once through the scene's SpriteImageMgr. BuildQuad reads the image's atlas entry to size
 * the quad and its UVs, and reruns whenever the image or the origin changes. CreateAnimation
 * registers frame lists as clips on the Animation, and Update picks the latest enabled one and
 * maps its time to an atlas index.
 */
using UnityEngine;
using System.Collections.Generic;

// A sprite: one image of the atlas that the scene's SpriteImageMgr holds, on a quad of the image's
// pixel size placed by its origin. While one of its frame animations plays, it shows those frames.
[RequireComponent( typeof( MeshFilter ) )]
[RequireComponent( typeof( MeshRenderer ) )]
[RequireComponent( typeof( Animation ) )]
public class SpriteGameObject : MonoBehaviour
{
    /// <summary>
    /// A clip of n frames lasts n / 15 s, so a button's three frames last 0.2 s.
    /// </summary>
    const float cFramesPerSecond = 15f;

    public enum ESpriteImageOriginFlags
    {
        ESIOF_Center,
        ESIOF_UpperLeft
    }

    public string imageName;
    public AnimDesc[] animDesc = new AnimDesc[ 0 ];
    public float frame;     // the frame clips' curve plays it from 0 to their frame count: the curve gives a clip its length

    private ESpriteImageOriginFlags flags;
    private SpriteImageMgr sim;
    private Dictionary<AnimationClip, int[]> frameClips = new Dictionary<AnimationClip, int[]>();
    private AnimationState frameState;
    private Mesh quad;

    public ESpriteImageOriginFlags Flags
    {
        get { return flags; }
        set
        {
            flags = value;
            BuildQuad();
        }
    }

    public bool Visible
    {
        get { return renderer.enabled; }
        set { renderer.enabled = value; }
    }

    // in pixels, of the image shown
    public int width
    {
        get { return Texture().Width; }
    }

    public int height
    {
        get { return Texture().Height; }
    }

    public static SpriteGameObject CreateSpriteGameObject( string imageName, bool visible )
    {
        SpriteGameObject sgo = new GameObject( imageName ).AddComponent<SpriteGameObject>();
        sgo.imageName = imageName;
        sgo.renderer.sharedMaterial = sgo.Atlas().atlasMaterial;
        sgo.BuildQuad();
        sgo.Visible = visible;
        return sgo;
    }

    public static void DestroyGameObject( SpriteGameObject sgo )
    {
        Destroy( sgo.quad );
        Destroy( sgo.gameObject );
    }

    public void CreateAnimation( int[] frames, string name, WrapMode wrapMode )
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.SetCurve( "", typeof( SpriteGameObject ), "frame", AnimationCurve.Linear( 0f, 0f, frames.Length / cFramesPerSecond, frames.Length ) );
        clip.wrapMode = wrapMode;
        animation.AddClip( clip, name );
        // The clip is the key that Update uses to find a playing state's frames.
        frameClips[ clip ] = frames;
    }

    ScriptableScript Atlas()
    {
        // The manager is found once and cached, so one must exist before any sprite builds its
        // quad.
        if ( !sim )
        {
            sim = FindObjectOfType( typeof( SpriteImageMgr ) ) as SpriteImageMgr;
        }
        return sim.spriteScript;
    }

    TextureDesc Texture()
    {
        int index;
        Atlas().FindTexture( imageName, out index );
        return Atlas().textureDescriptionArray[ index ];
    }

    void BuildQuad()
    {
        TextureDesc td = Texture();
        float w = td.Width;
        float h = td.Height;
        float x = ( flags == ESpriteImageOriginFlags.ESIOF_Center ) ? -w * 0.5f : 0f;
        // A centre origin puts the image's middle on the object, and upper left hangs the image
        // right and down from it. A 256 x 96 image spans x -128 to 128 and y 48 to -48 when
        // centred, or x 0 to 256 and y 0 to -96 from the upper left.
        float y = ( flags == ESpriteImageOriginFlags.ESIOF_Center ) ? h * 0.5f : 0f;

        // the image's place in the atlas, from its upper left; v counts up from the atlas's bottom
        UnityEngine.Texture atlasImage = Atlas().atlasMaterial.mainTexture;
        float atlasWidth = atlasImage.width;
        float atlasHeight = atlasImage.height;
        float u0 = td.X / atlasWidth, u1 = ( td.X + w ) / atlasWidth;
        // An image at X 256, Y 96, of 256 x 96, gets u from 0.125 to 0.25 and v from 0.90625 to
        // 0.953125 in a 2048 atlas.
        float v0 = 1f - ( td.Y + h ) / atlasHeight, v1 = 1f - td.Y / atlasHeight;

        if ( !quad )
        {
            // The mesh is reused across rebuilds; DestroyGameObject destroys it along with the
            // object.
            quad = new Mesh();
        }
        Mesh mesh = quad;
        // The corners run upper left, upper right, lower right, lower left, which the two
        // triangles join.
        mesh.vertices = new Vector3[] { new Vector3( x, y, 0 ), new Vector3( x + w, y, 0 ), new Vector3( x + w, y - h, 0 ), new Vector3( x, y - h, 0 ) };
        mesh.uv = new Vector2[] { new Vector2( u0, v1 ), new Vector2( u1, v1 ), new Vector2( u1, v0 ), new Vector2( u0, v0 ) };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        GetComponent<MeshFilter>().sharedMesh = mesh;

        MeshCollider mc = GetComponent<MeshCollider>();
        if ( mc )
        {
            // Keeps an existing mesh collider matched to the quad's new size.
            mc.sharedMesh = mesh;
        }
    }

    void Awake()
    {
        foreach ( AnimDesc ad in animDesc )
        {
            // Each AnimDesc becomes a clip that plays once, so animDesc must be set before Awake
            // runs.
            CreateAnimation( ad.FrameIndexes, ad.Name, WrapMode.Once );
        }
        if ( null != imageName )
        {
            BuildQuad();
        }
    }

    // The frame animation played last shows its frame; stopped, it is rewound to its first.
    void Update()
    {
        foreach ( AnimationState state in animation )
        {
            // If several frame states are enabled, the last one in state order wins.
            if ( state.enabled && frameClips.ContainsKey( state.clip ) )
            {
                frameState = state;
            }
        }
        if ( null != frameState )
        {
            int[] frames = frameClips[ frameState.clip ];
            // Turns time into a frame slot, clamped to the last: a 3-frame clip gives slot 1 at
            // 0.1 s and slot 2 from 0.2 s on. The slot holds an atlas index.
            int frame = frames[ Mathf.Min( (int)( frameState.time * cFramesPerSecond ), frames.Length - 1 ) ];
            string frameImage = Atlas().textureDescriptionArray[ frame ].TextureName;
            // The quad is rebuilt only when the image actually changes.
            if ( frameImage != imageName )
            {
                imageName = frameImage;
                BuildQuad();
            }
        }
    }
}
