/*
 * Checks that Parse then Resolve replaces #name with its value and @#name with a link. Linked
 * wraps the link in link markup and Unlinked gives plain text; the tests also check the count of
 * tags left without a value.
 */
using System.Collections.Generic;
using Game.UI;
using Xunit;

public class HashtagParserTests
{
	/// <summary>
	/// The keys keep their leading '#', while the link names in the expected output drop it.
	/// </summary>
	private static readonly Dictionary<string, string> Values = new Dictionary<string, string> { { "#player", "Ann" }, { "#guild", "Wolves" } };

	[Fact]
	public void ResolvesTagsAndLinkTags()
	{
		HashtagParser.ResolvedString resolved = HashtagParser.Parse("Hi #player, join @#guild!").Resolve(Values);

		Assert.Equal("Hi Ann, join <link=\"guild\">Wolves</link>!", resolved.Linked);
		Assert.Equal("Hi Ann, join Wolves!", resolved.Unlinked);
		Assert.Equal(0, resolved.Unresolved);
	}

	[Fact]
	public void UnresolvedTagsShowTheirBareNameAndAreCounted()
	{
		// With no values, both tags resolve to their bare names, so Unresolved is 2.
		HashtagParser.ResolvedString resolved = HashtagParser.Parse("#player meets @#rival").Resolve();

		Assert.Equal("player meets <link=\"rival\">rival</link>", resolved.Linked);
		Assert.Equal("player meets rival", resolved.Unlinked);
		Assert.Equal(2, resolved.Unresolved);
	}

	[Fact]
	public void CustomLinkDelegateGivesTextAndName()
	{
		// The delegate gets the bare tag name and its value; its link text appears in both
		// outputs, and its link name appears only in the markup.
		HashtagParser.ResolvedString resolved = HashtagParser.Parse("@#guild").Resolve(Values, (string tag, string value, out string linkText, out string linkName) =>
		{
			linkText = "[" + value + "]";
			linkName = "guild:" + tag;
		});

		Assert.Equal("<link=\"guild:guild\">[Wolves]</link>", resolved.Linked);
		Assert.Equal("[Wolves]", resolved.Unlinked);
	}
}
