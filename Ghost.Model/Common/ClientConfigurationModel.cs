/*
 * Holds the settings a client uses to reach the API and shape its own interface. ShowErrorPopup is
 * the only field that starts from a shared value instead of the type default.
 */
using Ghost.Core;

namespace Ghost.Model.Common;

public class ClientConfigurationModel
{
    public int Id { get; set; }
    public string Organization { get; set; }
    public string ApiAddress { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public bool HideFormsAfterRun { get; set; }
    public string SkinTheme { get; set; }
    public bool ShowActivityTooltipsOnClick { get; set; }
    public bool IsAgreeInformation { get; set; }
    /// <summary>
    /// The initializer runs at construction, so each new instance takes whatever Assets.ShowError
    /// holds at that moment.
    /// </summary>
    public bool ShowErrorPopup { get; set; } = Assets.ShowError;
}
