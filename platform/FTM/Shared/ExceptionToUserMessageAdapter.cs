using System;
using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>Tells the user of an error that the code could not handle.</summary>
    public static class ExceptionToUserMessageAdapter
    {
        public static void Process(Exception exception)
        {
            MessageBox.Show(exception.Message, GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
