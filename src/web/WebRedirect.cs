/*
 * Exception whose only payload is a target path, set by its constructor.
 */
using System;

namespace NntpApp.web
{
public class WebRedirect : Exception
{
	public string TargetPath;

	public WebRedirect(string targetPath)
	{
		TargetPath = targetPath;
	}
}

}
