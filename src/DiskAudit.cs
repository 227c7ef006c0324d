/*
 * Starts the Windows Forms application. The main form runs only if unrestricted file I/O
 * permission is granted. Any exception that escapes startup, or propagates out of Application.Run,
 * ends in an error message box instead of an unhandled crash.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace DiskAudit
{
    static class DiskAudit
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                FileIOPermission permission = new FileIOPermission(PermissionState.Unrestricted);
                if (SecurityManager.IsGranted(permission))
                {
                    // Both calls must come before the first window is created, which is why they
                    // precede constructing MainForm.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    Application.Run(new MainForm());
                }
                else
                {
                    // Thrown here so that the denied case reaches the SecurityException handler
                    // below and shows the same message.
                    throw new SecurityException("File I/O permissions could not be granted.");
                }
            }
            catch (SecurityException)
            {
                // Starting from null works because string concatenation treats null as empty.
                string message = null;

                message += "The application does not have the security permissions required to execute from its current location.\n";
                message += "If the application is located on a network drive or another remote location, please execute it from a\n";
                message += "local drive or update your .NET security permisions.";

                MessageBox.Show(message, "Unable to Start Application", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Oh dear! The application appears to have suffered a terrible problem and must exit. Apologies for the inconvenience.\n\n" + ex.Message, "Problem Encountered", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
