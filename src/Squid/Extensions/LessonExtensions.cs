/*
 * Reads display data off Lesson enum members: each method finds the member whose name is the
 * value's ToString, takes its first matching attribute and returns that text or path. When there
 * is no such member or attribute, it returns an empty string, which the tutorial manager treats as
 * no content.
 */
using System.Reflection;

using FenvaVel;
using FenvaVel.Unity;
using FenvaVel.Unity.Extensions;

using Squid.Tutorial;

namespace Squid.Extensions
{
	public static class LessonExtensions
	{
		public static string DisplayText(this Lesson lesson)
		{
			// A value with no declared name, such as a cast integer, yields no member here, and
			// the assert fires.
			MemberInfo[] members = typeof(Lesson).GetMember(lesson.ToString());
			Debug.Assert(members.Length > 0, "No member info found for '" + lesson + "'!");
			if (members.Length > 0)
			{
				object[] attributes = members[0].GetCustomAttributes(typeof(DisplayText), false);
				if (attributes.Length > 0)
					return ((DisplayText)attributes[0]).Text;
			}
			return string.Empty;
		}

		public static string DisplayImage(this Lesson lesson)
		{
			MemberInfo[] members = typeof(Lesson).GetMember(lesson.ToString());
			Debug.Assert(members.Length > 0, "No member info found for '" + lesson + "'!");
			if (members.Length > 0)
			{
				object[] attributes = members[0].GetCustomAttributes(typeof(DisplayImage), false);
				if (attributes.Length > 0)
					return ((DisplayImage)attributes[0]).Path;
			}
			return string.Empty;
		}
	}
}
