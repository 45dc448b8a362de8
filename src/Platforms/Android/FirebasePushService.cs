/*
 * Non-exported Firebase messaging service that saves each newly issued push registration token
 * into PushTokenStore after the base handling.
 */
using Android.App;
using Firebase.Messaging;
using MyChessClub.Mobile.Services;

namespace MyChessClub.Mobile.Platforms.Android;

[Service(Exported = false)]
[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
public class FirebasePushService : FirebaseMessagingService
{
    public override void OnNewToken(string token)
    {
        base.OnNewToken(token);
        PushTokenStore.Token = token;
    }
}
