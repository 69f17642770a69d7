/// <summary>
/// Declares an empty subclass, so every behaviour comes from its base class.
/// </summary>
public class PushNotificationsIOS : Pushwoosh 
{
}
