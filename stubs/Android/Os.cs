// Stand-in for Android's Bundle: the saved state, which the app never reads.
namespace Android.OS;

public class Bundle;
