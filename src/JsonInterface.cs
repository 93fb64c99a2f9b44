/*
 * Base of every class that is read from and written to JSON: FromJson copies the keys it knows
 * out of a decoded object, ToJsonObject puts its values into one for MiniJSON to encode.
 */
using System.Collections;

public abstract class JsonInterface
{
    public abstract void FromJson(Hashtable json);

    public abstract void ToJsonObject(Hashtable json);
}
