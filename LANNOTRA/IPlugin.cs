namespace LANNOTRA
{
    //====================================================================
    //  Name: IPlugin
    //  Function: a plug-in that Utility.LoadIO / LoadDLL load and run
    //  Input: io: the module (null for a tool), ifOffline: no commands sent
    //====================================================================
    public interface IPlugin
    {
        void Execute(CIO io, bool ifOffline);
    }
}
