/*
 * Drives one character thumbnail whose mesh vertices are mapped into a shared piece atlas through
 * PieceAtlas. The mesh's original vertices are held in static arrays shared by every instance, and
 * each instance writes into its own working copy, vertices_guide. Hide fills that copy with an
 * off-screen position, Initialize and Sync(true) apply the original vertices, and Back replays
 * per-frame vertex sets from the substance_piece JSON table. Sync and Hide do nothing until
 * Initialize has run, and Reset returns the object to the uninitialized state for reuse.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Views {

public class GamePieceThumbnail : IGamePieceThumbnail
{
    public string CharaID { get; private set; }
    public string CharaUniqueID { get; private set; }
    public bool IsPlayersPiece { get; private set; }
    public GameObject gameObject { get; private set; }
    public bool IsInitialize { get; private set; }

    private Battles.Presentations.PieceAtlasAddress _peaceAtlasAddress;

    private static Vector3 INITIAL_LOCATION = new Vector3(0.0f, 0.12f, 0.0f);
    private static Vector3 INITIAL_SCALE = new Vector3(2.0f, 2.0f, 2.0f);

    /// <summary>
    /// Parsed once in the static constructor; it stays null if the resource is missing.
    /// </summary>
    private static readonly JSONNode animTable;
    private static readonly Vector3 hideLocation = new Vector3(0f, -1000f, 0f);
    /// <summary>
    /// Taken from the first instance's mesh, so every instance's vertex arrays have that mesh's
    /// length.
    /// </summary>
    private static Vector3[] vertices_init;
    private static Vector3[] vertices_hide;
    private readonly Vector3[] vertices_guide;
    private Routine2 _animTask;

    public void Destroy()
    {
        Hide();
        UnityEngine.Object.Destroy(gameObject);
    }

    public GamePieceThumbnail(GameObject go){
        gameObject = go;
        if(vertices_init==null) { vertices_init = gameObject.GetComponent<MeshFilter>().mesh.vertices; }
        // Every vertex is placed at hideLocation, y=-1000.
        if(vertices_hide==null) { vertices_hide = vertices_init.ToList().Select(v3d=>hideLocation).ToArray(); }
        vertices_guide = new Vector3[vertices_init.Length];
        vertices_init.CopyTo( vertices_guide, 0 );
    }

    //

    static GamePieceThumbnail(){
        TextAsset data = Resources.Load<TextAsset>("Jsons/substance_piece");
        if(data == null){ return; }
        animTable = JSON.Parse( data.text );
    }

    public void Reset()
    {
        Hide();
        vertices_init.CopyTo( vertices_guide, 0 );

        CharaID = null;
        if( _animTask != null ){ _animTask.Stop(); }
        _animTask = null;
        IsInitialize = false;
        frm = 0;
        animset = null;
        vset = null;
    }

    //
    //

    public void Initialize( string charaId, Tribe tribe ){}

    public void Initialize( string charaId, string charaUqId, bool isPlayersPiece )
    {
        // Later calls are ignored until Reset clears IsInitialize.
        if( IsInitialize ){ return; }

        CharaID = charaId;
        CharaUniqueID = charaUqId;
        IsPlayersPiece = isPlayersPiece;
        _peaceAtlasAddress = PieceAtlas.GetAddress( CharaUniqueID );

        // The cell index must be within 0..DECK_CAPACITY inclusive; anything else throws before
        // the transform is changed.
        int indexInAtlas = _peaceAtlasAddress.AtlasCellIndex;
        if( indexInAtlas < 0 ) { throw new Exception( string.Format( "IndexInAtlas's out of range: {0}", indexInAtlas ) ); }
        if( indexInAtlas > CommonDefinition.DECK_CAPACITY ) { throw new Exception( string.Format( "IndexInAtlas's out of range: {0}", indexInAtlas ) ); }

        gameObject.transform.localPosition = INITIAL_LOCATION;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = INITIAL_SCALE;
        gameObject.layer = 14;
        gameObject.name = "Thumb_" + CharaUniqueID;

        IsInitialize = true;

        Sync( true );
    }

    public void Hide()
    {
        if( !IsInitialize ){ return; }
        vertices_hide.CopyTo( vertices_guide, 0 );
        Sync( false );
    }

    /// <summary>
    /// True after Hide, since Hide puts every working vertex at hideLocation.
    /// </summary>
    public bool IsHidden{ get{ return vertices_guide[0] == hideLocation; } }

    public void Sync( bool isInit )
    {
        // Does nothing for an unset CharaID, and logs an error without syncing before Initialize.
        if( string.IsNullOrEmpty( CharaID ) ){ return; }
        if( !IsInitialize ){
            Debug.LogError( "initialization required." );
            return;
        }

        if( isInit ){
            gameObject.transform.localPosition = new Vector3( 0.0f, 0.12f, 0.0f );
        }
        PieceAtlasAddress pam = _peaceAtlasAddress;
        // isInit selects the mesh's original vertices; otherwise the working copy last written by
        // Hide or the animation is used.
        Vector3[] vertices = isInit ? vertices_init : vertices_guide;
        Transform tr = gameObject.transform;
        PieceAtlas.SyncVertices( pam, vertices, tr );
    }

    public void SetTexture( Texture2D tex, Tribe tribe )
    {
        // Bake errors are logged and not rethrown.
        try{ PieceAtlas.Bake( CharaUniqueID, tex, tribe, _peaceAtlasAddress ); }
        catch( Exception exc ){ Debug.LogError( exc ); }
    }

    public void SetParent( Transform t ) { gameObject.transform.parent = t; }

    public void SetTransform( Vector3 localPosition, Quaternion localRotation, Vector3 localScale, Transform parent)
    {
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = localPosition;
        gameObject.transform.localRotation = localRotation;
        gameObject.transform.localScale = localScale;
    }

    public IEnumerator Back( SubstanceMode mode )
    {
        // Removes any Billboard component and resets rotation and position before the animation
        // starts.
        UnityEngine.Object.Destroy(gameObject.GetComponent<Billboard>());
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localPosition = new Vector3(0.0f, 0.12f, 0.0f);

        frm = 0;
        // Applies the first frame at once; BackWithTable then starts again from frame 0 and ends
        // with Sync(true) once the table runs out.
        AnimationWithTable( mode + "_back") ;
        if( _animTask != null ){ _animTask.Stop(); }
        _animTask = Routine2.FromEnumerator(BackWithTable(mode));
        return _animTask;
    }

    private int frm = 0;
    private JSONArray animset;
    private JSONNode vset;
    private IEnumerator BackWithTable( SubstanceMode mode )
    {
        frm = 0;
        while(AnimationWithTable( mode + "_back") ){ yield return null; }
        Sync(true);
    }

    private bool AnimationWithTable( string mode )
    {
        // The key is mode plus "_back". Each frame is a flat list of floats, three per vertex:
        // vertex j reads entries 3j, 3j+1 and 3j+2. A frame that reads as null returns false,
        // which ends BackWithTable.
        animset = animTable[mode].AsArray;
        if( animset == null ){
            Debug.LogError( "animset is null" );
            return false;
        }

        vset = animset[frm++];
        if( vset == null ){ return false; }

        int i = 0;
        int len = vertices_guide.Length;
        for( int j = 0; j< len; j++ ){
            vertices_guide[j] = new Vector3( vset[i++].AsFloat, vset[i++].AsFloat, vset[i++].AsFloat );
        }

        Sync(false);

        return true;
    }
}

}
