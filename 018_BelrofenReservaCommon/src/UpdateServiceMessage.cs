/*
 * Names the update service's message kinds as string constants, each value spelled exactly like
 * its constant's name.
 */
namespace Belrofen.Reserva.Common;

/// <summary>
/// These are const, so their values are copied into any calling assembly at compile time. A changed
/// value takes effect there only after that assembly is rebuilt, and old and new builds may
/// disagree meanwhile.
/// </summary>
public static class UpdateServiceMessage
{
    public const string CreatedConnection        = "CreatedConnection";
    public const string UpdatedConnection        = "UpdatedConnection";
    public const string DeletedConnection        = "DeletedConnection";
    public const string NotificationSettingsChange = "NotificationSettingsChange";
    public const string SendNotification         = "SendNotification";
    public const string SendResetPasswordNotification = "SendResetPasswordNotification";
    public const string IssueRaised              = "IssueRaised";
    public const string NewEvent                 = "NewEvent";
    public const string AddedLicence             = "AddedLicence";
    public const string DeletedLicence           = "DeletedLicence";
    public const string Restart                  = "Restart";
    public const string SyncConnectionResources  = "SyncConnectionResources";
    public const string AddToGroup               = "AddToGroup";
    public const string Send                     = "Send";
}
