/*
 * The signed-in user: the server's id, nick and picture, and what the sign-in service gave.
 */
public class UserInfo
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string Picture { get; set; }

    public string ThirdPartyUserId { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Email { get; set; }

    public AuthType AuthType { get; set; }
}
