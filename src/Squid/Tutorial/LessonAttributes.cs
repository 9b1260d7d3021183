/*
 * Two attribute types, each holding one read-only string set by its constructor: display text or
 * an image path.
 */
using System;

namespace Squid.Tutorial
{
	public class DisplayText : Attribute
	{
		private readonly string text;

        public DisplayText(string text)
        {
            this.text = text;
        }

		public string Text
		{
			get { return this.text; }
		}
	}

	public class DisplayImage : Attribute
	{
		private readonly string path;

        public DisplayImage(string path)
        {
            this.path = path;
        }

		public string Path
		{
			get { return this.path; }
		}
	}
}
