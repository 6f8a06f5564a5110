/*
 * Types that build their own SimpleJSON object through GetJson.
 */
using SimpleJSON;

public interface JSerializable
{
    JSONObject GetJson();
}
