/*
 * How a user signed in. The number is sent to the server as authType.
 */
public enum AuthType
{
    Guest = 0,
    Facebook = 1
}
