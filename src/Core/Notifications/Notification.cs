/*
 * Pairs an item with a location and round-trips them through a Hashtable keyed by fixed constants
 * for storage.
 */
using System.Collections;

using UnityEngine;

namespace Core.Notifications {

    [System.Serializable]
    public class Notification {

        const string LOCATION = "location";
        const string ITEM = "item";

        public string location = string.Empty;
        public string item = string.Empty;

        public Notification( string itm, string loc ) {
            this.item = itm;
            this.location = loc;
        }

        /// <summary>
        /// The casts throw if a stored value is not a string, and a missing key leaves that field
        /// null.
        /// </summary>
        public Notification( Hashtable table ) {
            this.location = (string) table[ LOCATION ];
            this.item = (string) table[ ITEM ];

        }

        public Hashtable GetHashtable() {
            Hashtable hashtable = new Hashtable();
            hashtable.Add( LOCATION, this.location );
            hashtable.Add( ITEM, this.item );

            return hashtable;
        }
    }
}
