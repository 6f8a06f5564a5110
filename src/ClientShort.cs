/*
 * A contact chosen as an addressee: the friend's id and push id. Two are equal when both match,
 * so a list finds and removes one by a fresh copy.
 */
public class ClientShort
{
    public int id;
    public string onesignal;

    public override bool Equals(object obj)
    {
        ClientShort other = obj as ClientShort;
        return other != null && other.id == id && other.onesignal == onesignal;
    }

    public override int GetHashCode()
    {
        return id;
    }
}
