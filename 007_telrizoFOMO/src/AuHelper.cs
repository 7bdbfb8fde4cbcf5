using Android.App;
using Android.Media;

public class AuHelper
{
    /// <summary>
    /// The handler is attached before Prepare so playback starts as soon as the asset is ready.
    /// </summary>
    public static void PlayPopSound()
    {
        MediaPlayer player = new MediaPlayer();
        var d = Application.Context.Assets.OpenFd("intuition.mp3");
        player.Prepared += (sss, e) => { player.Start(); };
        player.SetDataSource(d.FileDescriptor);
        player.Prepare();
    }
}
