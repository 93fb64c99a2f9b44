/*
 * Base of every game-server reply: "c" holds the result code (200 ok, 304 not modified, others
 * errors) and "m" a message. Subclasses read their own keys after calling FromJson here.
 */
using System.Collections;

public class Response : JsonInterface
{
    public int code;
    public string message;
    public Request request;

    public Response()
    {
    }

    public Response(Hashtable ht)
    {
        FromJson(ht);
    }

    public override void FromJson(Hashtable json)
    {
        if (json.Contains("c"))
        {
            code = json.GetInt32("c");
        }

        if (json.Contains("m"))
        {
            message = (string)json["m"];
        }
    }

    public override void ToJsonObject(Hashtable json)
    {
        json["c"] = code;
        json["m"] = message;
    }
}
