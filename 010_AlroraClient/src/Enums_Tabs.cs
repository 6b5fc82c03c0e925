/*
 * Enumerations that hold the client's UI selection state, its view and filter modes, how a
 * database is added, and the connection lifecycle state.
 */
namespace Alrora.Client
{
    public enum PrimarySelection
    {
        /// <summary>
        /// Each enum is numbered explicitly from zero, so its first member is also its default
        /// value.
        /// </summary>
        LeftBar = 0,
        RightBar = 1
    }

    public enum SystemSelection
    {
        Servers = 0,
        Dashboards = 1,
        Groups = 2,
        Configuration = 3,
        Search = 4,
        Events = 5
    }

    public enum ServerUiSelection
    {
        ServerEntity = 0,
        ApplicationServer = 1,
        Repository = 2
    }

    public enum ChannelsDashboardView
    {
        Default = 0,
        ErroredOnly = 1,
        RunningOnly = 2
    }

    public enum ChangeHistoryView
    {
        Summary = 0,
        UI = 1,
        Diff = 2
    }

    public enum DatabaseAddType
    {
        AddRepository = 0,
        AttachExternalDatabase = 1
    }

    public enum ConnectionState
    {
        Initializing = 0,
        Connected = 1,
        Disconnected = 2,
        Reconnecting = 3
    }
}
