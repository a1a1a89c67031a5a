/*
 * A slash-separated data path held as segments. First, SkipFirst and IsEmpty let callers walk a
 * path one segment at a time, and ToPath joins the segments back together. Strings convert
 * implicitly, and + concatenates the segments of two paths.
 */
using System.Collections.Generic;
using System.Linq;

namespace Warship.Models.Event
{
	public class DataPath
	{
		private readonly IEnumerable<string> _segments;

		public DataPath(string path)
		{
			// The string is split once into a list, while the sequence constructor stores whatever
			// enumerable it receives, so a SkipFirst result stays a lazy Skip over its source.
			_segments = path.Split('/').ToList();
		}

		public DataPath(IEnumerable<string> path)
		{
			_segments = path;
		}

		public string First()
		{
			return _segments.FirstOrDefault();
		}

		public DataPath SkipFirst()
		{
			return new DataPath(_segments.Skip(1));
		}

		/// <summary>
		/// True when there are no segments or every segment is empty. For example, "" splits into
		/// one empty segment and counts as empty.
		/// </summary>
		public bool IsEmpty()
		{
			return _segments.All(string.IsNullOrEmpty);
		}

		public string ToPath()
		{
			return string.Join("/", _segments.ToArray());
		}

		public override string ToString()
		{
			return string.Join("/", _segments.ToArray());
		}
		/// <summary>
		/// Joins the segments with no separator check, so "ships" + "1/hull" gives ships/1/hull.
		/// </summary>
		public static DataPath operator +(DataPath value1, DataPath value2)
		{
			return new DataPath(Enumerable.Concat(value1._segments, value2._segments));
		}

		public static implicit operator DataPath(string value) => new DataPath(value);
	}
}
