// Stand-in for Firebase's messaging service: the host's token command calls OnNewToken.
namespace Firebase.Messaging;

public class FirebaseMessagingService : Java.Lang.Object
{
    public virtual void OnNewToken(string token) { }
}
