/*
 * Exposes the shortcut-key settings for data binding: four seek step sizes in milliseconds, shown
 * as text, and a boss-key switch. The constructor copies the current values from
 * GlobalConfig.ShortcutKey.Config. Each property setter normalizes its input, raises change
 * notification, then writes all five values back and saves the config.
 */
using FirstFloor.ModernUI.Presentation;
using Zensatec.Configuration;
using System.Globalization;

internal class ShortcutKeyViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// The step fields are typed object but only ever hold strings, either normalized digits or the
    /// invalid marker, so the getters cast them back.
    /// </summary>
    private object forward;
    private object largeForward;
    private object rewind;
    private object largeRewind;
    private bool enableBossKey;

    public ShortcutKeyViewModel()
    {

        // Invariant culture gives plain digits that the later int.TryParse reads back as the same
        // number.
        forward = GlobalConfig.ShortcutKey.Config.ForwardMilliseconds.ToString(CultureInfo.InvariantCulture);
        largeForward = GlobalConfig.ShortcutKey.Config.LargeForwardMilliseconds.ToString(CultureInfo.InvariantCulture);
        rewind = GlobalConfig.ShortcutKey.Config.RewindMilliseconds.ToString(CultureInfo.InvariantCulture);
        largeRewind = GlobalConfig.ShortcutKey.Config.LargeRewindMilliseconds.ToString(CultureInfo.InvariantCulture);
        enableBossKey = GlobalConfig.ShortcutKey.Config.EnableBossKey;
    }
    /// <summary>
    /// Normalizes user text: " +42" parses to 42 and is stored as "42", while "abc" or an
    /// out-of-range number becomes the invalid marker.
    /// </summary>
    private string ConvertToString(string input)
    {
        int value;
        if (int.TryParse(input, out value))
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
            return "无效";
        }
    }


    /// <summary>
    /// Writes every value on each change, not just the edited one. A field holding the marker keeps
    /// its previously saved number.
    /// </summary>
    private void SaveConfig()
    {
        GlobalConfig.ShortcutKey.Config.ForwardMilliseconds = ParseOrKeep(forward, GlobalConfig.ShortcutKey.Config.ForwardMilliseconds);
        GlobalConfig.ShortcutKey.Config.LargeForwardMilliseconds = ParseOrKeep(largeForward, GlobalConfig.ShortcutKey.Config.LargeForwardMilliseconds);
        GlobalConfig.ShortcutKey.Config.RewindMilliseconds = ParseOrKeep(rewind, GlobalConfig.ShortcutKey.Config.RewindMilliseconds);
        GlobalConfig.ShortcutKey.Config.LargeRewindMilliseconds = ParseOrKeep(largeRewind, GlobalConfig.ShortcutKey.Config.LargeRewindMilliseconds);
        GlobalConfig.ShortcutKey.Config.EnableBossKey = enableBossKey;
        GlobalConfig.ShortcutKey.Save();
    }

    /// <summary>
    /// Text that is no number (the invalid marker) keeps the saved value.
    /// </summary>
    private static int ParseOrKeep(object text, int saved)
    {
        int value;
        return int.TryParse((string)text, out value) ? value : saved;
    }

    #region Properties

    public string Forward
    {
        get { return (string)forward; }
        // Notification comes after normalization, so the bound control redisplays the cleaned
        // text, such as the marker in place of bad input.
        set { forward = ConvertToString(value); OnPropertyChanged(nameof(Forward)); SaveConfig(); }
    }


    public string LargeForward
    {
        get { return (string)largeForward; }
        set { largeForward = ConvertToString(value); OnPropertyChanged(nameof(LargeForward)); SaveConfig(); }
    }


    public string Rewind
    {
        get { return (string)rewind; }
        set { rewind = ConvertToString(value); OnPropertyChanged(nameof(Rewind)); SaveConfig(); }
    }


    public string LargeRewind
    {
        get { return (string)largeRewind; }
        set { largeRewind = ConvertToString(value); OnPropertyChanged(nameof(LargeRewind)); SaveConfig(); }
    }

    public bool EnableBossKey
    {
        get { return enableBossKey; }
        // The flag needs no conversion and is saved at once, like the step sizes.
        set { enableBossKey = value; OnPropertyChanged(nameof(EnableBossKey)); SaveConfig(); }
    }

    #endregion


}
