using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using MimeKit.Text;
using VelreRa.Storage;
using VelreRa.Extensions;

namespace DorvaLin.Core.Framework.Data.Text.Content.Formats
{
	/// <summary>
	/// Methods to convert Html body of a MIME part or field to another format
	/// and to extract information about the Html content.
	/// </summary>
	internal static class HtmlTextFieldContentConverter
	{
		/// <summary>
		/// A file name for the converted plain text body.
		/// </summary>
		private const string PLAINBODY_FILENAME = "index_converted.txt";

		/// <summary>
		/// Tags that start a new block (i.e. implicitly start a new line).
		/// </summary>
		private static readonly ISet<HtmlTagId> StartAndEndTagsAddingNewBlock = new HashSet<HtmlTagId>()
		{
			HtmlTagId.P,
			HtmlTagId.Div,
			HtmlTagId.Table,
			HtmlTagId.LI,
		};

		/// <summary>
		/// Tags that start with new line.
		/// </summary>
		private static readonly ISet<HtmlTagId> StartTagsWithNewLine = new HashSet<HtmlTagId>()
		{
			HtmlTagId.TD,
			HtmlTagId.TR,
		};

		/// <summary>
		/// Tags that indicate that neighbouring data can be unformatted (by default).
		/// </summary>
		private static readonly ISet<HtmlTagId> UnformattedContentTags = new HashSet<HtmlTagId>()
		{
			HtmlTagId.Br,
			HtmlTagId.Div,
			HtmlTagId.Span,
			HtmlTagId.P,
		};

		/// <summary>
		/// Tags that indicate that they cannot store any data.
		/// </summary>
		private static readonly ISet<HtmlTagId> NoContentTags = new HashSet<HtmlTagId>()
		{
			HtmlTagId.Div,
			HtmlTagId.Span,
			HtmlTagId.P,
		};

		/// <summary>
		/// Converts the given Html body to plain text.
		/// </summary>
		/// <returns>The converted plain text.</returns>
		/// <param name="htmlBody">Html body.</param>
		public static async Task<ConvertedPlainTextContent> ConvertHtmlBodyToPlainTextAsync(TextContentBody htmlBody)
		{
			ConvertedPlainTextContent convertedPlainText = await ConvertHtmlToPlainTextAsync(htmlBody.File);
			return convertedPlainText;
		}

		/// <summary>
		/// Converts the given Html file to plain text.
		/// </summary>
		/// <returns>The converted plain text.</returns>
		/// <param name="htmlBodyFile">Html body.</param>
		static async Task<ConvertedPlainTextContent> ConvertHtmlToPlainTextAsync(ICrossPlatformFile htmlBodyFile)
		{
			// Only a valid text/html content type is converted; anything else gives the Empty
			// result and no file is written.
			if (!htmlBodyFile.ContentType.MimeTypeValid
				|| !htmlBodyFile.ContentType.MimeType.Equals("text/html", StringComparison.OrdinalIgnoreCase))
				return ConvertedPlainTextContent.Empty;

			// The output has a fixed name in the source folder, so each conversion of a body in
			// that folder writes the same file.
			ICrossPlatformFile plainTextFile = htmlBodyFile.Folder.GetFile(PLAINBODY_FILENAME, new ContentType("text/plain", "UTF-8"));

			// Leaves the main thread before the synchronous tokenizing and file IO below.
			await AwaitExtensions.SwitchOffMainThreadAsync();

			System.Text.Encoding encoding = htmlBodyFile.ContentType.GetEncoding();
			// Byte order mark detection is off, so the encoding from the content type is always
			// used.
			using (StreamReader reader = new StreamReader(await htmlBodyFile.ReadStreamAsync(), encoding, false))
			using (StreamWriter writer = new StreamWriter(await plainTextFile.GetWritableStreamAsync()))
			{
				// formattingRemoved only reports whether formatting tags were seen; their styling
				// never reaches the text.
				bool isEmpty, formattingRemoved;
				ConvertHtmlToPlainText(reader, writer, out isEmpty, out formattingRemoved);
				return new ConvertedPlainTextContent(plainTextFile, isEmpty, formattingRemoved);
			}
		}

		/// <summary>
		/// Converts the given Html body to plain text.
		/// </summary>
		/// <param name="reader">Reader for the Html data.</param>
		/// <param name="writer">Writer for the converted plain text.</param>
		/// <param name="isEmpty">Indicates whether the converted text was empty (ignoring white spaces), indicating that the Html was empty as well.</param>
		/// <param name="formattingRemoved">Indicates whether elements that would typically indicate formatting were removed (but ignored).</param>
		private static void ConvertHtmlToPlainText(TextReader reader, StreamWriter writer, out bool isEmpty, out bool formattingRemoved)
		{
			bool containsFormatting = false;
			bool written = false;
			VisitHtmlToPlainText(reader, () =>
				{
					writer.WriteLine();
					written = true;
					return true;
				},
				text =>
				{
					writer.Write(text);
					written = true;
					return true;
				},
				tag =>
				{
					// Div, Span and P alone do not make the body non-empty. Any other tag inside
					// the body, such as an image or a table cell, counts as written content even
					// without text.
					written |= !NoContentTags.Contains(tag.Id);
					containsFormatting |= TagContainsFormatting(tag);
					return true;
				});
			isEmpty = !written;
			formattingRemoved = containsFormatting;
		}

		/// <summary>
		/// Determines whether the given tag contains any formatting information.
		/// </summary>
		/// <returns>true if the tag contains formatting information; false otherwise.</returns>
		/// <param name="tag">A tag.</param>
		private static bool TagContainsFormatting(HtmlTagToken tag)
		{
			// Br, Div, Span and P count as formatting only when they carry a style or class
			// attribute. Every other tag, including B, Table or A, counts as formatting.
			if (UnformattedContentTags.Contains(tag.Id))
				return tag.Attributes.Any(attr =>
					attr.Name.Equals("style", StringComparison.OrdinalIgnoreCase) ||
					attr.Name.Equals("class", StringComparison.OrdinalIgnoreCase));
			return true;
		}

		/// <summary>
		/// Gets information from an Html body of a MIME part or field.
		/// </summary>
		/// <returns>The Html body info.</returns>
		/// <param name="htmlBody">Html body.</param>
		public static async Task<HtmlContentInfo> GetHtmlBodyInfoAsync(TextContentBody htmlBody)
		{
			await AwaitExtensions.SwitchOffMainThreadAsync();

			System.Text.Encoding encoding = htmlBody.File.ContentType.GetEncoding();
			using (StreamReader reader = new StreamReader(await htmlBody.File.ReadStreamAsync(), encoding, false))
			{
				HtmlContentInfo htmlContentInfo = GetHtmlBodyInfo(reader);
				return htmlContentInfo;
			}
		}

		/// <summary>
		/// Gets information from an Html body of a MIME part or field.
		/// </summary>
		/// <param name="reader">Reader for the Html data.</param>
		/// <returns>Information about the html body.</returns>
		private static HtmlContentInfo GetHtmlBodyInfo(StreamReader reader)
		{
			bool? isEmpty = null;
			bool? containsFormatting = null;
			VisitHtmlToPlainText(reader, () =>
				{
					isEmpty = false;
					// Each callback stops the walk once both flags have a value. isEmpty can only
					// become false and containsFormatting only true, so neither can change after
					// that point.
					return !(isEmpty.HasValue && containsFormatting.HasValue);
				},
				text =>
				{
					isEmpty = false;
					return !(isEmpty.HasValue && containsFormatting.HasValue);
				},
				tag =>
				{
					if (!NoContentTags.Contains(tag.Id)) isEmpty = false;
					if (TagContainsFormatting(tag)) containsFormatting = true;
					return !(isEmpty.HasValue && containsFormatting.HasValue);
				});
			// If the walk ends without setting a flag, the body counts as empty and without
			// formatting.
			return new HtmlContentInfo(isEmpty ?? true, containsFormatting ?? false);
		}

		/// <summary>
		/// Reads the Html tokens from the given reader and reports new lines, text
		/// and the tags inside of the &lt;body&gt; element to the given functions.
		/// Stops as soon as one of the functions returns <c>false</c>.
		/// </summary>
		/// <param name="reader">Reader to read the data from.</param>
		/// <param name="newLineFunc">A function that will be called when a new line starts.</param>
		/// <param name="textFunc">A function that will be called when a text is found.</param>
		/// <param name="bodyTagFunc">A function that will be called with every open and close tag inside of &lt;body&gt; element.</param>
		private static void VisitHtmlToPlainText(TextReader reader, Func<bool> newLineFunc, Func<string, bool> textFunc, Func<HtmlTagToken, bool> bodyTagFunc)
		{
			HtmlTokenizer tokenizer = new HtmlTokenizer(reader);
			List<HtmlTagId> stack = new List<HtmlTagId>();
			bool atLineStart = true;

			// handle a new tag
			void Push(HtmlTagId tagId)
			{
				if (tagId != HtmlTagId.Unknown)
				{
					stack.Add(tagId);
				}
			}

			// handle a closing tag
			void Pop(HtmlTagId tagId)
			{
				if (tagId == HtmlTagId.Unknown)
					return;

				// Searches from the top and removes only the nearest matching entry. A closing tag
				// with no match leaves the stack unchanged.
				for (int i = stack.Count; i > 0; i--)
				{
					if (stack[i - 1] == tagId)
					{
						stack.RemoveAt(i - 1);
						break;
					}
				}
			}

			bool VisitNewline()
			{
				atLineStart = true;
				return newLineFunc();
			}

			bool VisitText(string text)
			{
				atLineStart = false;
				return textFunc(text);
			}

			bool VisitBodyTag(HtmlTagToken tag)
			{
				return bodyTagFunc(tag);
			}

			// <body> tag
			bool inBody = false;

			while (tokenizer.ReadNextToken(out HtmlToken token))
			{
				switch (token.Kind)
				{
					case HtmlTokenKind.Tag:
					{
						HtmlTagToken tag = (HtmlTagToken)token;
						bool isNewBlockElement = StartAndEndTagsAddingNewBlock.Contains(tag.Id);

						// The closing body tag clears inBody before the visit and the opening body
						// tag sets it after the visit, so neither body tag is ever passed to
						// bodyTagFunc; only tags strictly inside the body are reported.
						if (tag.Id == HtmlTagId.Body && tag.IsEndTag)
							inBody = false;

						if (inBody && !VisitBodyTag(tag))
							return;

						if (tag.Id == HtmlTagId.Body && !tag.IsEndTag)
							inBody = true;

						// Void or self-closed elements are never pushed, so they cannot affect
						// which data gets skipped.
						if (tag.IsEmptyElement || tag.Id.IsEmptyElement())
						{
							if (tag.Id == HtmlTagId.Br || isNewBlockElement)
							{
								// we want to start this tag on a newline
								if (!VisitNewline())
									return;
							}
							else if (tag.Id == HtmlTagId.HR)
							{
								// since this is a <hr>, emit a blank line
								if (!VisitNewline())
									return;

								if (!VisitNewline())
									return;
							}

							continue;
						}

						if (tag.IsEndTag)
						{
							Pop(tag.Id);

							// A block that closes right after a line break adds no second line
							// break.
							if (isNewBlockElement && !atLineStart)
							{
								// we want to end this tag on a newline (and if we're
								// not at the start of a line already, then emit a
								// newline first)
								if (!VisitNewline())
									return;
							}
						}
						else
						{
							Push(tag.Id);

							// TD and TR always start a new line, even at line start. P, Div, Table
							// and LI do so only when the current line already has text.
							if ((isNewBlockElement && !atLineStart || StartTagsWithNewLine.Contains(tag.Id)) &&
								!VisitNewline())
								return;
						}
						break;
					}
					case HtmlTokenKind.Data:
						HtmlDataToken data = (HtmlDataToken)token;

						// Data is reported only while some tag is open, and only the innermost
						// open tag decides whether it is skipped. Text directly inside Head, Meta
						// or Title is dropped, but text in a tag nested inside them is not.
						if (stack.Count > 0)
						{
							switch (stack[stack.Count - 1])
							{
								// We skip those data
								case HtmlTagId.Head:
								case HtmlTagId.Meta:
								case HtmlTagId.Title:
									break;
								default:
								{
									// Source line breaks are removed because output lines come
									// only from block, Br, HR, TD and TR tags. Runs that are empty
									// or whitespace-only after this are not reported and do not
									// clear atLineStart.
									string text = data.Data.Replace("\n", "").Replace("\r", "");
									if (!string.IsNullOrWhiteSpace(text) && !VisitText(text))
										return;
									break;
								}
							}
						}
						break;
				}
			}
		}
	}
}
