/*
 * Wraps a connect failure, reusing its message and keeping it as inner exception.
 */
using System;

namespace NntpApp.nntp.zalrador
{
    public class RpcConnectException : Exception
    {
        public RpcConnectException(Exception error) : base(error.Message, error)
        {
        }
    }
}
