using MouseCraftPlayer;
using Xunit;

namespace MouseCraftTests
{
	public class LoaderSceneTests
	{
		[Fact]
		public void LocalsAnswerAKeyInEachLanguageAndAnErrorForAnUnknownKey()
		{
			Host host = TestHost.Start("wait 1");
			Assert.Equal("Fullscreen", S_Locals.instance.GetLocalString("eng", "loaderFullscreen"));
			Assert.Equal("Pełny ekran", S_Locals.instance.GetLocalString("pl", "loaderFullscreen"));
			Assert.Equal("Łamigłówka / zręcznościowy", S_Locals.instance.GetLocalString("pl", "editorMode"));
			Assert.Equal("I am error!", S_Locals.instance.GetLocalString("eng", "noSuchKey"));
			// After SetLanguageByKey the current-language calls read Polish, and the tip returned
			// must be one of the strings listed under "pl" in p_tips.
			S_Locals.instance.SetLanguageByKey("pl");
			Assert.Equal("Poziom ", S_Locals.instance.GetCurrentLanguageString("levelLabel"));
			Assert.Contains(S_Locals.instance.GetCurrentLanguageTip(), ((System.Collections.Generic.List<string>)S_Locals.instance.p_tips["pl"]));
		}
	}
}
