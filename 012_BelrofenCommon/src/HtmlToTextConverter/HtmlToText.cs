using System;
using System.Collections.Generic;
using System.IO;
using MimeKit.Text;

namespace HtmlToTextConverter
{
    /// <summary>
    /// Converts HTML to text.
    /// </summary>
    /// <remarks>
    /// Converts HTML to text using HTML tokenizer.
    /// </remarks>
    public class HtmlToText : TextConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlToText"/> class.
        /// </summary>
        public HtmlToText()
        {
        }

        /// <summary>
        /// Gets the input format.
        /// </summary>
        /// <remarks>
        /// HTML documents are converted to plain text.
        /// </remarks>
        /// <value>The input format.</value>
        public override TextFormat InputFormat
        {
            get { return TextFormat.Html; }
        }

        /// <summary>
        /// Gets the output format.
        /// </summary>
        /// <remarks>
        /// HTML documents are converted to plain text.
        /// </remarks>
        /// <value>The output format.</value>
        public override TextFormat OutputFormat
        {
            get { return TextFormat.Plain; }
        }

        /// <summary>
        /// Gets or sets the footer format.
        /// </summary>
        /// <remarks>
        /// Indicates the output format of the footer.
        /// </remarks>
        /// <value>The footer format.</value>
        public HeaderFooterFormat FooterFormat { get; set; }

        /// <summary>
        /// Gets or sets the header format.
        /// </summary>
        /// <remarks>
        /// Indicates the output format of the header.
        /// </remarks>
        /// <value>The header format.</value>
        public HeaderFooterFormat HeaderFormat { get; set; }

        /// <summary>
        /// Unknown tags are never pushed, so Pop ignores them too and the stack holds only elements
        /// the tokenizer recognises.
        /// </summary>
        static void Push(ICollection<HtmlTagId> stack, HtmlTagId id)
        {
            if (id != HtmlTagId.Unknown)
                stack.Add(id);
        }

        static void Pop(IList<HtmlTagId> stack, HtmlTagId id)
        {
            int i;

            if (id == HtmlTagId.Unknown)
                return;

            // Searches from the top and removes only the nearest open tag with this id, so an end
            // tag with no matching start changes nothing and tags opened above it stay open.
            for (i = stack.Count; i > 0; i--)
            {
                if (stack[i - 1] == id)
                {
                    stack.RemoveAt(i - 1);
                    break;
                }
            }
        }

        /// <summary>
        /// Converts text from html and writes it to the output stream.
        /// </summary>
        /// <remarks>Converts text from html and writes it to the output stream.</remarks>
        /// <param name="reader">The reader.</param>
        /// <param name="writer">The writer.</param>
        /// <exception cref="System.ObjectDisposedException"><paramref name="reader"/> is disposed.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="reader"/></exception>
        public override void Convert(TextReader reader, TextWriter writer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // An HTML header goes through a fresh converter that has no header or footer of its
            // own, so the nested call does not repeat itself.
            if (!string.IsNullOrEmpty(Header))
            {
                if (HeaderFormat == HeaderFooterFormat.Html)
                {
                    var toText = new HtmlToText();
                    using (var text = new StringReader(Header))
                        toText.Convert(text, writer);
                }
                else
                {
                    writer.Write(Header);
                }
            }

            var tokenizer = new HtmlTokenizer(reader);
            // Open known elements, innermost last; its top decides whether text is written.
            var stack = new List<HtmlTagId>();
            HtmlToken token;

            while (tokenizer.ReadNextToken(out token))
            {
                switch (token.Kind)
                {
                    case HtmlTokenKind.Data:
                        var data = (HtmlDataToken)token;

                        // Text is written only while at least one known element is open, so data
                        // before the first tag is dropped.
                        if (stack.Count > 0)
                        {
                            // Only the innermost element is checked: text directly inside head,
                            // meta, table, title or tr is skipped, but text in a td inside a table
                            // is written because td is on top.
                            switch (stack[stack.Count - 1])
                            {
                                case HtmlTagId.Head:
                                case HtmlTagId.Meta:
                                case HtmlTagId.Table:
                                case HtmlTagId.Title:
                                case HtmlTagId.TR:
                                    // This continue applies to the while loop, so the token is
                                    // skipped.
                                    continue;
                            }

                            writer.Write(data.Data);
                        }

                        break;
                    case HtmlTokenKind.Tag:
                        var tag = (HtmlTagToken)token;

                        // Self-closing and void elements are never pushed; br and an empty p each
                        // add one line break.
                        if (tag.IsEmptyElement || tag.Id.IsEmptyElement())
                        {
                            switch (tag.Id)
                            {
                                case HtmlTagId.Br:
                                    writer.WriteLine();
                                    break;
                                case HtmlTagId.P:
                                    writer.WriteLine();
                                    break;
                            }
                            continue;
                        }

                        // A closing p adds a break, and the opening p adds one too, so a paragraph
                        // is framed by line breaks.
                        if (tag.IsEndTag)
                        {
                            switch (tag.Id)
                            {
                                case HtmlTagId.P:
                                    writer.WriteLine();
                                    break;
                            }

                            Pop(stack, tag.Id);
                            continue;
                        }

                        switch (tag.Id)
                        {
                            case HtmlTagId.P:
                                writer.WriteLine();
                                break;
                        }

                        Push(stack, tag.Id);
                        break;
                }
            }

            // The footer is handled like the header and written after the body.
            if (!string.IsNullOrEmpty(Footer))
            {
                if (FooterFormat == HeaderFooterFormat.Html)
                {
                    var toText = new HtmlToText();
                    using (var text = new StringReader(Footer))
                        toText.Convert(text, writer);
                }
                else
                {
                    writer.Write(Footer);
                }
            }
        }
    }
}
