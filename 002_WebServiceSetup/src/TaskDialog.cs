/*
 * Shows Win32 task dialogs through a single P/Invoke of TaskDialogIndirect. The private Show fills
 * the native configuration struct with an icon, texts, an optional verification check box and an
 * optional callback for dialog notifications, and it returns the check box state. The public
 * methods choose the information or error icon and decide which parts to pass.
 */
namespace UnsafeDelegates
{
    using System;

    /// <summary>Anropas av uppgiftsdialogen vid dess händelser, t.ex. TDN_HYPERLINK_CLICKED när en länk i texten klickas.</summary>
    public delegate int TaskDialogCallback(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, IntPtr lpRefData);
}

namespace VALTEZATaskDialog
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using UnsafeDelegates;

    /// <summary>Installationsprogrammets uppgiftsdialoger, visade med TaskDialogIndirect i comctl32 version 6 (se app.manifest).</summary>
    public static class TaskDialog
    {
        public static class TaskDialogNativeMethods
        {
            public enum TASKDIALOGMSG : uint
            {
                /// <summary>
                /// Sent to the callback in msg when a link in the content is clicked; lParam then
                /// points to the link's href as a UTF-16 string.
                /// </summary>
                TDN_HYPERLINK_CLICKED = 3
            }

            /// <summary>
            /// Enabling hyperlinks makes &lt;A HREF&gt; markup in the content clickable and reports
            /// each click to the callback. Allowing cancellation lets Esc and the close button
            /// dismiss a dialog that has only an OK button.
            /// </summary>
            internal const int TDF_ENABLE_HYPERLINKS = 0x0001;
            internal const int TDF_ALLOW_DIALOG_CANCELLATION = 0x0008;
            internal const int TDCBF_OK_BUTTON = 0x0001;
            /// <summary>
            /// Built-in icons are resource ids: MAKEINTRESOURCE of -2 and -3, which as 16-bit
            /// values are 0xFFFE and 0xFFFD.
            /// </summary>
            internal static readonly IntPtr TD_ERROR_ICON = new IntPtr(0xFFFE);
            internal static readonly IntPtr TD_INFORMATION_ICON = new IntPtr(0xFFFD);

            /// <summary>
            /// Field order and types must match the native TASKDIALOGCONFIG, which the Windows
            /// header packs to one byte. String fields marshal as UTF-16 pointers, and the delegate
            /// marshals as a function pointer.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
            internal struct TASKDIALOGCONFIG
            {
                public uint cbSize;
                public IntPtr hwndParent;
                public IntPtr hInstance;
                public int dwFlags;
                public int dwCommonButtons;
                public string pszWindowTitle;
                public IntPtr hMainIcon;
                public string pszMainInstruction;
                public string pszContent;
                public uint cButtons;
                public IntPtr pButtons;
                public int nDefaultButton;
                public uint cRadioButtons;
                public IntPtr pRadioButtons;
                public int nDefaultRadioButton;
                public string pszVerificationText;
                public string pszExpandedInformation;
                public string pszExpandedControlText;
                public string pszCollapsedControlText;
                public IntPtr hFooterIcon;
                public string pszFooter;
                public TaskDialogCallback pfCallback;
                public IntPtr lpCallbackData;
                public uint cxWidth;
            }

            /// <summary>
            /// PreserveSig = false turns a failing HRESULT into a thrown exception, such as
            /// COMException, instead of a return value; GetDescription turns that exception's code
            /// into text.
            /// </summary>
            [DllImport("comctl32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
            internal static extern void TaskDialogIndirect(ref TASKDIALOGCONFIG pTaskConfig, out int pnButton, out int pnRadioButton, [MarshalAs(UnmanagedType.Bool)] out bool pfVerificationFlagChecked);
        }

        /// <summary>Visar en dialog med OK-knapp; länkar (&lt;A HREF=...&gt;) i content når callback. Returnerar om kryssrutan verificationText kryssades i.</summary>
        static bool Show(IntPtr icon, string mainInstruction, string content, string expandedInformation, string windowTitle, string footer, string verificationText, TaskDialogCallback callback)
        {
            var config = new TaskDialogNativeMethods.TASKDIALOGCONFIG();
            config.cbSize = (uint)Marshal.SizeOf(config);
            config.dwFlags = TaskDialogNativeMethods.TDF_ENABLE_HYPERLINKS | TaskDialogNativeMethods.TDF_ALLOW_DIALOG_CANCELLATION;
            config.dwCommonButtons = TaskDialogNativeMethods.TDCBF_OK_BUTTON;
            config.hMainIcon = icon;
            config.pszMainInstruction = mainInstruction;
            config.pszContent = content;
            // Empty strings become null, the value that leaves the expanded section or the footer
            // out of the dialog.
            config.pszExpandedInformation = string.IsNullOrEmpty(expandedInformation) ? null : expandedInformation;
            config.pszWindowTitle = windowTitle;
            config.pszFooter = string.IsNullOrEmpty(footer) ? null : footer;
            config.pszVerificationText = verificationText;
            config.pfCallback = callback;
            int button, radioButton;
            bool verificationChecked;
            // Blocks until the dialog closes; the chosen button and radio button are not used.
            TaskDialogNativeMethods.TaskDialogIndirect(ref config, out button, out radioButton, out verificationChecked);
            // Keeps the callback reachable until the blocking call returns, so the garbage
            // collector cannot free the delegate that comctl32 may still call.
            GC.KeepAlive(callback);
            return verificationChecked;
        }

        public static void Show(string mainInstruction, string content, string windowTitle, string footer)
        {
            Show(TaskDialogNativeMethods.TD_INFORMATION_ICON, mainInstruction, content, null, windowTitle, footer, null, null);
        }

        public static void ShowError(string mainInstruction, string content, string expandedInformation, string windowTitle, string footer, TaskDialogCallback callback)
        {
            Show(TaskDialogNativeMethods.TD_ERROR_ICON, mainInstruction, content, expandedInformation, windowTitle, footer, null, callback);
        }

        public static bool ShowWithCheckBox(string mainInstruction, string content, string windowTitle, string verificationText)
        {
            return Show(TaskDialogNativeMethods.TD_INFORMATION_ICON, mainInstruction, content, null, windowTitle, null, verificationText, null);
        }

        /// <summary>Systemets text för felets HRESULT.</summary>
        public static string GetDescription(COMException exception)
        {
            // ErrorCode is the HRESULT, and Win32Exception looks up the system message for that
            // code.
            return new Win32Exception(exception.ErrorCode).Message;
        }
    }
}
