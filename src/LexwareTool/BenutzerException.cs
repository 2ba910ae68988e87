using System;
using System.Windows.Forms;
using Datev.ConfigDB;

namespace LexwareTool
{
    /// <summary>
    /// <para>Gibt Ausnahmen für alle benutzer-verursachten Fehler zurück</para>
    /// </summary>
    class BenutzerException : ApplicationException
    {
        /// <summary>
        /// Only the message is passed on, so the error carries no inner exception.
        /// </summary>
        public BenutzerException(string strNachricht)
            : base(strNachricht)
        {
        }
    }
}
