/*
 * Builds the HTML pasted into email clients: a "--" separator line, then the signature image
 * linked to href and opening in a new tab.
 */
using NullGuard;

namespace NorreVio.Common.SignatureSnippetGeneration;

public class SignatureSnippet
{
	public static string For([AllowNull] Uri src, [AllowNull] Uri href)  { 
		if (src == null) throw new ArgumentNullException(nameof(src));
		if (href == null) throw new ArgumentNullException(nameof(href));
        
		// max-width 100% lets the image shrink to fit narrow message panes instead of overflowing
		// them.
		return $"<p>--<br /><a target=\"_blank\" href=\"{href}\"><img alt=\"Signature\" src=\"{src}\" style=\"max-width: 100%;\"/></a></p>" ?? throw new InvalidOperationException();
	}
}
