namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// Marks the app's own base activities (portrait, permission forwarding, loading dim).
    /// </summary>
    public interface IBaseView
    {
    }
}
