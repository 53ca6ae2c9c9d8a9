/*
 * Posts a challenge from one user to another for a score, level and vehicle. The numbers are
 * stored as strings when constructed, and the same five strings are concatenated in order for the
 * hashed signature and sent as form fields. The reply is read as JSON and the value under
 * "challenge" is returned.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class SetChallengeRequest : WWWRequest< string > {

    private string uid;
    private string challengedId;
    private string score;
    private string level;
    private string vehicle;

    public SetChallengeRequest( string uid, string challengedId, int score, int level, int vehicle ) {
        this.uid = uid;
        this.challengedId = challengedId;
        // Converted once here, so the signature and the form use the same text.
        this.score = score.ToString();
        this.level = level.ToString();
        this.vehicle = vehicle.ToString();
    }

    protected override WWW CreateRequest() {
        string address = Support.absoluteAddress + "src/connect.php";

        StringBuilder sb = new StringBuilder();
        sb.Append( uid );
        sb.Append( challengedId );
        sb.Append( score );
        sb.Append( level );
        sb.Append( vehicle );

        WWWForm form = new WWWForm();
        form.AddField( "action", "set" );
        form.AddField( "field", "challenge" );
        form.AddField( "uid", uid );
        form.AddField( "challenged", challengedId );
        form.AddField( "score", score );
        form.AddField( "level", level );
        form.AddField( "vehicle", vehicle );
        form.AddField( "signature", Support.GetHash( sb.ToString() ) );

        return new WWW( address, form );
    }

    protected override string ParseResponse( string message ) {
        try {
            Hashtable json = JSON.JsonDecode( message ) as Hashtable;
            // A missing key gives null and ToString then throws, as does a reply that is not a
            // table; the catch turns every such case into a null result.
            return json[ "challenge" ].ToString();

        } catch( Exception ) {
            return null;
        }
    }
}
