/*
 * Turns text containing #tags and @#tags into reusable fragments, then substitutes values for
 * them. A TaggedString splits its source once when it is constructed. Each Resolve call walks
 * those fragments with a value dictionary and a link callback. It returns a ResolvedString holding
 * a version with link markup, a plain version, and a count of tags that had no value.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Game.UI
{
	public static class HashtagParser
	{
		/// <summary>
		/// The single capture group makes Split keep each tag in its result; "@#" is tried before
		/// "#" so a link tag is not read as "@" text plus a plain tag.
		/// </summary>
		private static readonly Regex TagRegex = new Regex(@"((?:@#|#)\w+)", RegexOptions.Compiled);

		public static TaggedString Parse(string text)
		{
			return new TaggedString(text);
		}

		/// <summary>
		/// Example: "Hi #name, see @#item" splits into "Hi ", "#name", ", see ", "@#item", "",
		/// giving Text, Tag "name", Text, LinkTag "item", Text.
		/// </summary>
		private static Fragment[] DoParse(string text)
		{
			string[] rawFragments = TagRegex.Split(text);
			Fragment[] fragments = new Fragment[rawFragments.Length];

			for(int i = 0; i < rawFragments.Length; i++)
			{
				string value = rawFragments[i];
				FragmentType type = FragmentType.Text;

				// Split puts the captured tags at odd indices; text pieces keep a leading "#".
				if(i % 2 == 1 && value.StartsWith("@#"))
				{
					type = FragmentType.LinkTag;
					value = value.Substring(2);
				}
				else if(i % 2 == 1 && value.StartsWith("#"))
				{
					type = FragmentType.Tag;
					value = value.Substring(1);
				}

				fragments[i] = new Fragment(type, value);
			}

			return fragments;
		}

		private static ResolvedString DoResolve(IEnumerable<Fragment> fragments, IDictionary<string, string> values, CreateLinkDelegate createLink)
		{
			// Both builders receive every fragment in order and differ only at link tags.
			StringBuilder linked = new StringBuilder(), unlinked = new StringBuilder();
			int unresolved = 0;

			foreach(Fragment fragment in fragments)
			{
				string unlinkedValue, linkedValue;

				switch(fragment.Type)
				{
					case FragmentType.Tag:
						unlinkedValue = linkedValue = GetTagValue(fragment.Value, values, ref unresolved);
						break;

					case FragmentType.LinkTag:
						string tagValue = GetTagValue(fragment.Value, values, ref unresolved);
						GetLinkValues(fragment.Value, tagValue, createLink, out unlinkedValue, out linkedValue);
						break;

					default:
						unlinkedValue = linkedValue = fragment.Value;
						break;
				}

				linked.Append(linkedValue);
				unlinked.Append(unlinkedValue);
			}

			return new ResolvedString(linked.ToString(), unlinked.ToString(), unresolved);
		}

		private static string GetTagValue(string tag, IDictionary<string, string> values, ref int unresolved)
		{
			// Dictionary keys carry the leading "#" for both tag kinds, while fragments store the
			// bare name.
			if(values.TryGetValue("#" + tag, out string value)) return value;

			// A missing tag is counted and shows as its bare name, so "#foo" with no value renders
			// as "foo".
			unresolved += 1;
			return tag;
		}

		private static void GetLinkValues(string tag, string value, CreateLinkDelegate createLink, out string unlinkedValue, out string linkedValue)
		{
			createLink(tag, value, out string linkText, out string linkName);
			// The linked output wraps the text in a rich-text link tag, while the plain output
			// keeps only the text.
			linkedValue = $"<link=\"{linkName}\">{linkText}</link>";
			unlinkedValue = linkText;
		}

		/// <summary>
		/// Default callback: the resolved value is shown as the text and the tag name becomes the
		/// link name.
		/// </summary>
		public static void SimpleLink(string tag, string value, out string linkText, out string linkName)
		{
			linkText = value;
			linkName = tag;
		}

		private enum FragmentType
		{
			Text,
			Tag,
			LinkTag
		}

		private class Fragment
		{
			public readonly FragmentType Type;
			public readonly string Value;

			public Fragment(FragmentType type, string value)
			{
				Type = type;
				Value = value;
			}
		}

		public delegate void CreateLinkDelegate(string tag, string value, out string linkText, out string linkName);

		public class TaggedString
		{
			private readonly string _source;
			private readonly Fragment[] _fragments;

			public TaggedString(string source)
			{
				_source = source;
				_fragments = DoParse(source);
			}

			public ResolvedString Resolve(Dictionary<string, string> values = null, CreateLinkDelegate createLink = null)
			{
				// With no dictionary, every tag is counted as unresolved and shows as its bare
				// name.
				return DoResolve(_fragments, values ?? new Dictionary<string, string>(), createLink ?? SimpleLink);
			}

			public override string ToString()
			{
				return _source;
			}
		}

		public class ResolvedString
		{
			public readonly string Linked;
			public readonly string Unlinked;
			public readonly int Unresolved;

			public ResolvedString(string linked, string unlinked, int unresolved)
			{
				Linked = linked;
				Unlinked = unlinked;
				Unresolved = unresolved;
			}

			/// <summary>
			/// Unresolved stays zero here, and both outputs hold the same fallback text.
			/// </summary>
			public ResolvedString(string fallback)
			{
				Linked = Unlinked = fallback;
			}
		}
	}
}
