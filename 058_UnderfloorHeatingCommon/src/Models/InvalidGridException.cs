/*
 * Signals a grid problem. The cause text is kept only in Cause and is not passed to the base
 * message.
 */
using System;

namespace UnderfloorHeating.Common.Models
{
    public class InvalidGridException : Exception
    {
        #region Public Properties

        public string Cause { get; set; }

        #endregion

        #region Public Constructors

        public InvalidGridException(string cause)
        {
            Cause = cause;
        }

        #endregion
    }
}
