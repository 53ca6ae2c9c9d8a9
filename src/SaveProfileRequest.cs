/*
 * Uploads a player's profile as a signed form post. The five int lists are each joined with
 * Profile.ConcatenateInts, and the user id, coins and the five joined strings are concatenated in
 * a fixed order and hashed into the signature field. The same values go into the form alongside
 * it. The server's text reply is mapped to a ServerResponse value.
 */
using System.Text;
using UnityEngine;

public class SaveProfileRequest : WWWRequest< ServerResponse > {

    private ProfileData data;
    private string uid;
    
    public SaveProfileRequest(ProfileData pd, string userId) {
        data = pd;
        uid = userId;
    }
    
    protected override WWW CreateRequest() {
        string address = Support.absoluteAddress + "src/connect.php?";

        string concat_levels = Profile.ConcatenateInts( data.levels.ToArray() );
        string concat_vehicles = Profile.ConcatenateInts( data.vehicles.ToArray() );
        string concat_upgrades = Profile.ConcatenateInts( data.upgrades.ToArray() );
        string concat_collectables = Profile.ConcatenateInts( data.collectables.ToArray() );
        string concat_achievements = Profile.ConcatenateInts( data.achievements.ToArray() );

        //Create a signature
        StringBuilder sb = new StringBuilder();
        // The append order must match what the signature is checked against; changing it changes
        // the hash even for the same data.
        sb.Append( uid );
        sb.Append( data.coins );
        sb.Append( concat_levels );
        sb.Append( concat_vehicles );
        sb.Append( concat_upgrades );
        sb.Append( concat_collectables );
        sb.Append( concat_achievements );

        string hash = Support.GetHash( sb.ToString() );
        
        //Create form
        WWWForm form = new WWWForm();
        form.AddField( "action", "set" );
        form.AddField( "field", "profile" );
        form.AddField( "uid", uid );
        form.AddField( "coins", data.coins );
        form.AddField( "levels", concat_levels );
        form.AddField( "vehicles", concat_vehicles );
        form.AddField( "upgrades", concat_upgrades );
        form.AddField( "collectables", concat_collectables );
        form.AddField( "achievements", concat_achievements );
        form.AddField( "signature", hash );
        
        return new WWW( address, form );
    }
    
    protected override ServerResponse ParseResponse(string message) {
        // Lowercased before matching, so "Success" also counts; any other text, including the
        // empty message a failed transfer yields, maps to ERROR.
        message = message.ToLower();
        
        switch( message ) {
        case "success":
            return ServerResponse.SUCCESS;

        case "no session":
            return ServerResponse.NO_SESSION;

        default:
            return ServerResponse.ERROR;
        }
    }
}
