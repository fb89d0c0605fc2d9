using System;

namespace LANNOTRA
{
    //====================================================================
    //  Name: EventCenter
    //  Function: the events the library raises for a host or a plug-in
    //  window to follow; raising with no subscriber does nothing
    //====================================================================
    public static class EventCenter
    {
        public delegate void ExceptionEventHandler(string exceptionSource, string msg);
        public delegate void ConfigEventHandler(int grade, string title, string message);
        public delegate void UpdateAddressHandler(byte address);
        public delegate void FindIOHandler(CIO io);

        public static event ExceptionEventHandler ExceptionEvent;
        public static event ConfigEventHandler doConfigEvent;
        public static event UpdateAddressHandler UpdateAddressEvent;
        public static event FindIOHandler FindIOEvent;

        // report an exception or error
        public static void Raise(string exceptionSource, string msg)
        {
            ExceptionEventHandler handler = ExceptionEvent;
            if (handler != null)
            {
                handler(exceptionSource, msg);
            }
        }

        // report a command result or a configuration state by its grade
        public static void ConfigEvent(int grade, string title, string message)
        {
            ConfigEventHandler handler = doConfigEvent;
            if (handler != null)
            {
                handler(grade, title, message);
            }
        }

        // report the address a module answers at
        public static void UpdateAddress(byte address)
        {
            UpdateAddressHandler handler = UpdateAddressEvent;
            if (handler != null)
            {
                handler(address);
            }
        }

        // announce a module found by a search
        public static void FindIO(CIO io)
        {
            FindIOHandler handler = FindIOEvent;
            if (handler != null)
            {
                handler(io);
            }
        }
    }
}
