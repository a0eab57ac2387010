/*
 * Declares four result severities, from Success up to Error, numbered implicitly.
 */
namespace NntpApp.nntp.zalrador
{
    public enum ErrorType
    {
        Success, Info, Warning, Error
    }
}
