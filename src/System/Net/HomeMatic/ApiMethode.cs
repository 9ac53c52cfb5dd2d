/*
 * Selects the call that GetApiData makes. Members number up from zero in the order listed, so
 * inserting one shifts every later value.
 */
namespace System.Net.HomeMatic
{
    public enum ApiMethode
    {
        DeviceList,
        FavoriteList,
        FunctionList,
        MasterValue,
        MasterValueChange,
        ProgramActions,
        ProgramList,
        Protocol,
        RoomList,
        RSSIList,
        RunProgram,
        ScriptErrors,
        State,
        StateChange,
        StateList,
        SystemNotification,
        SystemNotificationClear,
        SystemVariableList,
        SystemVariables,
        Version
    }
}
