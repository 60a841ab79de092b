/// <summary>
/// Pairs a user id with a display name in two public fields.
/// </summary>
public class FBUser
{
    public string m_userId;
    public string m_name;
    public FBUser(string _userId, string _name)
    {
        m_userId = _userId;
        m_name = _name;
    }
}
