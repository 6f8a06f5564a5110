/// <summary>
/// Parses a server reply, given as a JSON object or a raw string, into its Code, Message and Data
/// fields; IsCode100 tests whether the code equals 100.
/// </summary>
public class ServerAnswer
{
    public int code;
    public string message;
    public JSONObject data;

    public ServerAnswer(JSONObject j)
    {
        code = (int)j["Code"].i;
        message = j["Message"].str;
        data = j["Data"];
    }
    
    public ServerAnswer(string s)
    {
        var j = new JSONObject(s);
        code = (int)j["Code"].i;
        message = j["Message"].str;
        data = j["Data"];
    }

    public bool IsCode100()
    {
        return code == 100;
    }
}
