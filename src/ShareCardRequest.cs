/*
 * Posts a card gift from one user to a recipient, signed by hashing the user id, recipient and
 * card id joined with no separator. The card id goes in the "cards" field with the save version,
 * and the reply's "gift" value is returned.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShareCardRequest : WWWRequest< string > {

    private string uid;
    private string recipient;
    private int cardId;

    public ShareCardRequest(string uid, string recipient, int cardId) {
        this.uid = uid;
        this.recipient = recipient;
        this.cardId = cardId;
    }
    
    protected override WWW CreateRequest() {
        string address = string.Format( "{0}src/connect.php", Support.absoluteAddress );
        // uid "a", recipient "b" and card 7 give "ab7" as the text to hash.
        string clear = string.Format( "{0}{1}{2}", uid, recipient, cardId );

        WWWForm form = new WWWForm();
        form.AddField( "action", "set" );
        form.AddField( "field", "gift" );
        form.AddField( "uid", uid );
        form.AddField( "recipient", recipient );
        form.AddField( "cards", cardId );
        form.AddField( "signature", Support.GetHash( clear ) );
        form.AddField( "v", SaveRequest.SAVE_VERSION );

        return new WWW( address, form );
    }

    protected override string ParseResponse( string message ) {
        try {
            Hashtable json = JSON.JsonDecode( message ) as Hashtable;
            // Any failure, including a missing "gift" key or a reply that is not a table, is
            // caught and gives null.
            return json[ "gift" ].ToString();

        } catch( Exception ) {
            return null;
        }
    }
}
