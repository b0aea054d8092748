/// <summary>
/// Two auth modes; None has the value 0 and Silent has 1.
/// </summary>
public enum Authtypes
{
    None,
    Silent
}
