/*
 * Parses the progress-sync server reply: "d" holds the progress record and "i" the account id it
 * belongs to.
 */
using System;
using System.Linq;
using System.Collections;

public class ProgressDataResponse : Response {
    public ProgressData progressData;
    public int userId;

    public ProgressDataResponse() : base() { }
    public ProgressDataResponse(Hashtable ht) : base(ht) { }

    public override void FromJson(Hashtable json) {
        // "d" is converted only when it is an object. When it is a JSON array, progressData stays
        // null, and ProgressSyncer treats that as no remote progress.
        if (json.Contains("d") && !(json["d"] is ArrayList))
        {
            progressData = ((Hashtable)json["d"]).toObject<ProgressData>();
        }
        if(json.Contains("i"))
        {
            // The cast needs "i" to already be an int in the parsed table; otherwise it throws.
            userId = (int)json["i"];
        }
        base.FromJson(json);
    }
}
