/*
 * An ApplicationException subtype that only forwards its message, so callers can catch it
 * separately.
 */
namespace AlvoLia
{
    using System;

    internal class BenutzerException : ApplicationException
    {
        public BenutzerException(string strNachricht) : base(strNachricht)
        {
        }
    }
}
