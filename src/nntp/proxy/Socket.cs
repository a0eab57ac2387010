/*
 * Abstract socket exposing its stream, closing, and send and receive timeouts.
 */
namespace NntpApp.nntp.proxy {
using System.IO;

public abstract class Socket {
    public abstract void Close();
    public abstract Stream GetStream();
    public abstract void SetSendTimeout(int timeout);
    public abstract void SetReceiveTimeout(int timeout);
}
}
