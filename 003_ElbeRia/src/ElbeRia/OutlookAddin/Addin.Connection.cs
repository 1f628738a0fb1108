/*
 * Hooks the add-in into Outlook when Outlook connects it and unhooks it on disconnection, and
 * writes or deletes the registry entry Outlook reads to find it. OnConnection attaches the log
 * handler, takes the Outlook application, subscribes Application_ItemSend and starts wrapping
 * compose windows. OnDisconnection undoes these steps in reverse order. Exceptions in either
 * method go to ErrorHandler.HandleException and are not passed back to Outlook.
 */
using System;
using System.Runtime.InteropServices;
using ElbeRia.OutlookAddin.Helpers;
using ElbeRia.OutlookAddin.Properties;
using Extensibility;
using Microsoft.Win32;
using OutlookApplication = Microsoft.Office.Interop.Outlook.Application;
using SharedOutlookAddin = Actonica.Outlook.Shared.OutlookAddin;

namespace ElbeRia.OutlookAddin
{
    public partial class Addin
    {
        #region IDTExtensibility2 Members

        /// <summary>
        /// Outlook hands over its application: errors go to the log, sent mails pass through
        /// Application_ItemSend, and every new compose window gets an InspectorWrapper.
        /// </summary>
        void IDTExtensibility2.OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            try
            {
                ErrorHandler.LogExceptionRecord += LogExceptionRecord;
                // The cast throws if Outlook hands over something other than its Application; the
                // catch below takes it, and ItemSend and wrapping then stay unsubscribed.
                outlookApplication = (OutlookApplication)Application;
                outlookApplication.ItemSend += Application_ItemSend;
                // The factory ignores the Inspector it is given, so each window starts with an
                // empty InspectorWrapper.
                SharedOutlookAddin.Instance.StartWrapping(outlookApplication, inspector => new InspectorWrapper(), OnWrappingSuccess);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
            }
        }

        void IDTExtensibility2.OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            try
            {
                SharedOutlookAddin.Instance.StopWrapping();
                // Null when OnConnection failed before this field was set, or when this method
                // already ran once.
                if (outlookApplication != null)
                {
                    outlookApplication.ItemSend -= Application_ItemSend;
                    outlookApplication = null;
                }
                ErrorHandler.LogExceptionRecord -= LogExceptionRecord;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex);
            }
        }

        #endregion

        #region COM registration

        const string OutlookAddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";

        /// <summary>
        /// Runs when the add-in is registered for COM (Registrator, regasm): lists it where Outlook
        /// looks for its add-ins, to be loaded at every start.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterForOutlook(Type type)
        {
            // Written under the current user's hive, so only the user who registers gets the
            // add-in. The key name is the type's ProgId.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OutlookAddinsKey + Marshal.GenerateProgIdForType(type)))
            {
                key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                key.SetValue("FriendlyName", Settings.Default.ProductName);
            }
        }

        [ComUnregisterFunction]
        public static void UnregisterForOutlook(Type type)
        {
            // Passing false means a key that is already gone raises no error.
            Registry.CurrentUser.DeleteSubKey(OutlookAddinsKey + Marshal.GenerateProgIdForType(type), false);
        }

        #endregion

        /// <summary>
        /// isUnhandled is ignored, so handled and unhandled records are logged alike.
        /// </summary>
        private static void LogExceptionRecord(string logRecord, bool isUnhandled)
        {
            Logger.Instance.Log(logRecord);
        }
    }
}
