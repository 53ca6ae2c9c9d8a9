/*
 * Posts a score for a level and vehicle as a signed form, adding the user id and challenge hash
 * only when they are set. The signature hashes score, level, vehicle, the comma-joined upgrades,
 * platform, user id and challenge, in that order, matching the values sent. A reply counts as
 * success when it is the text "success" or a JSON table with a "game" key.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class SaveRequest : WWWRequest< bool > {

    /// <summary>
    /// Sent as the "v" field here and in ShareCardRequest.
    /// </summary>
    public const int SAVE_VERSION = 2;

    private int score;
    private int level;
    private int vehicle;
    private int platform;
    private int[] upgrades;
    private string userId;
    private string challenge;

    /// <summary>
    /// The shorter constructors pass string.Empty for the user id and challenge hash.
    /// </summary>
    public SaveRequest(int score, int levelId, int vehicleId, int[] upgrades) : this(score, levelId, vehicleId, upgrades, string.Empty) {
    }

    public SaveRequest(int score, int levelId, int vehicleId, int[] upgrades, string userId) : this(score, levelId, vehicleId, upgrades, userId, string.Empty) {
    }

    public SaveRequest(int score, int levelId, int vehicleId, int[] upgrades, string userId, string challengeHash){
        this.score = score;
        this.level = levelId;
        this.vehicle = vehicleId;
        this.upgrades = upgrades;
        this.userId = userId;
        this.challenge = challengeHash;

        platform = 2;
    }
    
    protected override WWW CreateRequest(){
        string address = Support.absoluteAddress + "src/connect.php?";

        //Create a signature
        StringBuilder sb = new StringBuilder();

        // Array.ConvertAll throws when upgrades is null; three upgrades become three items
        // separated by two commas.
        string concat_upgrades = string.Join( ",", Array.ConvertAll< int, string >( upgrades, Converters.Int2String ) );

        //Create form
        WWWForm form = new WWWForm();
        form.AddField( "action", "set" );
        form.AddField( "field", "highscores" );

        form.AddField( "score", score );
        sb.Append( score );

        form.AddField( "level", level );
        sb.Append( level );

        form.AddField( "vehicle", vehicle );
        sb.Append( vehicle );

        form.AddField( "upgrades", concat_upgrades );
        sb.Append( concat_upgrades );

        form.AddField( "platform", platform );
        sb.Append( platform );

        // Omitted from the form when empty, yet always appended to the signature; appending an
        // empty string adds nothing, so both stay in step.
        if( !string.IsNullOrEmpty( userId ) ) {
            form.AddField( "uid", userId );
        }
        sb.Append( userId );

        if( !string.IsNullOrEmpty( challenge ) ) {
            form.AddField( "challenge", challenge );
        }
        sb.Append( challenge );

        form.AddField( "signature", Support.GetHash( sb.ToString() ) );
        form.AddField( "v", SAVE_VERSION );
        
        return new WWW( address, form );
    }
    
    protected override bool ParseResponse(string message) {
        Hashtable jsonMessage = JSON.JsonDecode( message ) as Hashtable;

        // Either the plain text "success" in any case, or a decoded Hashtable holding "game",
        // counts; anything else is logged as an error.
        bool success = message.ToLower() == "success" || (jsonMessage != null && jsonMessage.ContainsKey( "game" ));

        if (!success){
            Debug.LogError( "[FB] - Uploading gamedata failed.\n" + message );
        }

        return success;
    }
}
