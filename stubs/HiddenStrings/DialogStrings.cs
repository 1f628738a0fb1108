// Stand-in for the dialogs' plain-string wrapper (Dialogs.S._): the text it is given is already
// plain, so it returns it. Linked as a Compile item into 003.
namespace Dialogs
{
	internal static class S
	{
		public static string _(string text)
		{
			return text;
		}
	}
}
