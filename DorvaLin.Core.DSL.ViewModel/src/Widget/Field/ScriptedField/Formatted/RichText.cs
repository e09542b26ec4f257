/*
 * Defines the rich text tree used for formatted scripted fields. A RichText holds structure nodes
 * such as paragraphs and rules, and paragraphs hold content nodes such as text runs, line breaks
 * and links. Calling ToString flattens each level to plain text, with RichText joining its nodes
 * by newlines. Each link type is a text run that also carries a target: a data object by type name
 * and id, an email, a phone number or a URL.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Content;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Structure;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted
{
	using System.Linq;

	public class RichText
	{
		public IReadOnlyList<RichTextStructureNode> Nodes { get; }

		public RichText(IEnumerable<RichTextStructureNode> nodes)
		{
			// Copies the sequence into a new list so later changes to the source do not alter this
			// text; a null argument makes the List constructor throw ArgumentNullException.
			Nodes = new List<RichTextStructureNode>(nodes);
		}

		public override string ToString()
		{
			// Example: paragraph "Hi", a horizontal rule, paragraph "Bye" gives "Hi\n\nBye",
			// because the rule renders as an empty string; an empty node list gives an empty
			// string.
			return string.Join("\n", Nodes);
		}
	}

	public abstract class RichTextNode
	{
		protected RichTextNode()
		{
		}
	}

	namespace Content
	{
		public abstract class RichTextContentNode: RichTextNode
		{
		}
	}

	namespace Content.Links
	{
		public class RichTextDataObjectLink: RichTextLink
		{
			#region Properties

			public LorleRix.DomainEntity.ObjectTypeName ObjectTypeName { get; }

			public LorleRix.DomainEntity.GUID Guid { get; }

			#endregion

			#region Constructor

			/// <summary>
			/// The link label is stored as the base Value, while type name and id identify the
			/// target object.
			/// </summary>
			public RichTextDataObjectLink(string text, LorleRix.DomainEntity.ObjectTypeName objectTypeName, LorleRix.DomainEntity.GUID guid, RichTextTextStyle style)
				: base(text, style)
			{
				Guid = guid;
				ObjectTypeName = objectTypeName;
			}

			#endregion
		}

		public class RichTextEmailLink: RichTextLink
		{
			#region Properties

			public string Email { get; }

			#endregion

			#region Constructor

			public RichTextEmailLink(string text, string email, RichTextTextStyle style)
				: base(text, style)
			{
				Email = email;
			}

			#endregion
		}

		/// <summary>
		/// The visible label is passed up as Value, so flattening a link yields its label rather
		/// than its target.
		/// </summary>
		public abstract class RichTextLink: RichTextText
		{
			#region Constructor

			protected RichTextLink(string value, RichTextTextStyle style)
				: base(value, style)
			{
			}

			#endregion
		}

		public class RichTextPhoneLink: RichTextLink
		{
			#region Properties

			public string PhoneNumber { get; }

			#endregion

			#region Constructor

			public RichTextPhoneLink(string text, string phoneNumber, RichTextTextStyle style)
				: base(text, style)
			{
				PhoneNumber = phoneNumber;
			}

			#endregion
		}

		public class RichTextUrlLink: RichTextLink
		{
			#region Properties

			public string Url { get; }

			#endregion

			#region Constructor

			public RichTextUrlLink(string text, string url, RichTextTextStyle style)
				: base(text, style)
			{
				Url = url;
			}

			#endregion
		}
	}
}
