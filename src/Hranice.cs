/*
 * Builds one random edge path of WPF segments from (0,0) to (100,0) with a rounded bump pushed to
 * one side, then transforms it. Převrátit, PřevrátitOsy and the two Posun methods each build a new
 * collection, store it in the field and return the same instance, so calls can be chained. Xml and
 * ZXml write and read the segments as Line and Bezier elements, and skip any other segment type
 * both ways.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace Rensanix
{
	public class Hranice
	{
		private PathSegmentCollection hranice;

		public Hranice()
		{
			hranice = new PathSegmentCollection();
			// strana is 1 or -1 with equal chance and picks the bump's side: with 1 the bump
			// reaches negative Y.
			int strana = Spuštění.náhoda.Next(2) == 1 ? 1 : -1;
			// Next's upper bound is exclusive, so posun runs from -6.0 to 6.0 in steps of 0.1; it
			// shifts every bump point by the same amount.
			var posun = Spuštění.náhoda.Next(-60, 61) / 10.0;
			// konec, 25.0 to 35.0 from the axis, is the peak height; both curves place their
			// shared end point and neighbouring control points at it, so the tangents meet
			// horizontally and the peak is smooth.
			var konec = Spuštění.náhoda.Next(-350, -249) / 10.0 * strana;
			// Fixed first and last lines keep every edge's endpoints at (0,0) and (100,0),
			// whatever random values are drawn.
			hranice.Add(new LineSegment(new Point(0.0, 0.0), true));
			hranice.Add(new LineSegment(new Point(Spuštění.náhoda.Next(350, 451) / 10.0 + posun, Spuštění.náhoda.Next(-50, 51) / 10.0), true));
			// The first control point, at X 25.0–35.0, lies left of the bump's base at X
			// 35.0–45.0, so the curve bulges outward past the base before reaching the peak.
			hranice.Add(new BezierSegment(new Point(Spuštění.náhoda.Next(250, 351) / 10.0 + posun, Spuštění.náhoda.Next(-250, -149) / 10.0 * strana), new Point(Spuštění.náhoda.Next(250, 351) / 10.0 + posun, konec), new Point(Spuštění.náhoda.Next(450, 551) / 10.0 + posun, konec), true));
			hranice.Add(new BezierSegment(new Point(Spuštění.náhoda.Next(650, 751) / 10.0 + posun, konec), new Point(Spuštění.náhoda.Next(650, 751) / 10.0 + posun, Spuštění.náhoda.Next(-250, -149) / 10.0 * strana), new Point(Spuštění.náhoda.Next(550, 651) / 10.0 + posun, Spuštění.náhoda.Next(-50, 51) / 10.0), true));
			hranice.Add(new LineSegment(new Point(100.0, 0.0), true));
		}
		public Hranice(PathSegmentCollection hranice)
		{
			this.hranice = hranice;
		}
		public PathSegmentCollection Segmenty
		{
			get { return hranice; }
		}
		public Hranice Klon()
		{
			// The clone shares the collection object. Transforms replace the field rather than
			// edit it, so transforming one instance leaves the other intact, but edits made
			// through Segmenty show in both.
			return new Hranice(hranice);
		}
		public Hranice Převrátit()
		{
			var noveBody = new PathSegmentCollection();
			// Walks backwards, giving segment i the end point of segment i-1 and swapping Bézier
			// control points; segment 0 gets no counterpart, so one segment is lost. E.g. [L(0,0),
			// L(A), B(c1,c2,E1), B(d1,d2,E2), L(100,0)] becomes [L(E2), B(d2,d1,E1), B(c2,c1,A),
			// L(0,0)].
			for (var i = hranice.Count - 1; i >= 0; i--)
				if (i != 0)
				{
					Point p = new Point();
					if (hranice[i - 1] is LineSegment)
						p = ((LineSegment)hranice[i - 1]).Point;
					else if (hranice[i - 1] is BezierSegment)
						p = ((BezierSegment)hranice[i - 1]).Point3;

					if (hranice[i] is LineSegment)
						noveBody.Add(new LineSegment(p, true));
					else if (hranice[i] is BezierSegment)
					{
						var sg = (BezierSegment)hranice[i];
						noveBody.Add(new BezierSegment(sg.Point2, sg.Point1, p, true));
					}
				}
			hranice = noveBody;
			return this;
		}
		public Hranice PřevrátitOsy()
		{
			var noveBody = new PathSegmentCollection();
			foreach (var segment in hranice)
				if (segment is LineSegment)
				{
					var segmentLine = (LineSegment)segment;
					// Swapping X and Y mirrors the path across the diagonal, turning the
					// (0,0)–(100,0) edge into one from (0,0) to (0,100).
					noveBody.Add(new LineSegment(new Point(segmentLine.Point.Y, segmentLine.Point.X), segmentLine.IsStroked));
				}
				else if (segment is BezierSegment)
				{
					var segmentBezier = (BezierSegment)segment;
					noveBody.Add(new BezierSegment(new Point(segmentBezier.Point1.Y, segmentBezier.Point1.X),
													new Point(segmentBezier.Point2.Y, segmentBezier.Point2.X),
													new Point(segmentBezier.Point3.Y, segmentBezier.Point3.X),
													segmentBezier.IsStroked));
				}
			hranice = noveBody;
			return this;
		}
		public Hranice PosunSvisle(double pixely)
		{
			var noveBody = new PathSegmentCollection();
			foreach (var segment in hranice)
				if (segment is LineSegment)
				{
					var segmentLine = (LineSegment)segment;
					noveBody.Add(new LineSegment(new Point(segmentLine.Point.X, segmentLine.Point.Y + pixely), segmentLine.IsStroked));
				}
				else if (segment is BezierSegment)
				{
					var segmentBezier = (BezierSegment)segment;
					noveBody.Add(new BezierSegment(new Point(segmentBezier.Point1.X, segmentBezier.Point1.Y + pixely),
													new Point(segmentBezier.Point2.X, segmentBezier.Point2.Y + pixely),
													new Point(segmentBezier.Point3.X, segmentBezier.Point3.Y + pixely),
													segmentBezier.IsStroked));
				}
			hranice = noveBody;
			return this;
		}
		public Hranice PosunVodorově(double pixely)
		{
			var noveBody = new PathSegmentCollection();
			foreach (var segment in hranice)
				if (segment is LineSegment)
				{
					var segmentLine = (LineSegment)segment;
					noveBody.Add(new LineSegment(new Point(segmentLine.Point.X + pixely, segmentLine.Point.Y), segmentLine.IsStroked));
				}
				else if (segment is BezierSegment)
				{
					var segmentBezier = (BezierSegment)segment;
					noveBody.Add(new BezierSegment(new Point(segmentBezier.Point1.X + pixely, segmentBezier.Point1.Y),
													new Point(segmentBezier.Point2.X + pixely, segmentBezier.Point2.Y),
													new Point(segmentBezier.Point3.X + pixely, segmentBezier.Point3.Y),
													segmentBezier.IsStroked));
				}
			hranice = noveBody;
			return this;
		}
		public void Xml(ref XmlTextWriter xml)
		{
			xml.WriteStartElement("Segment");
			foreach (var segment in hranice)
			{
				if (segment is LineSegment)
				{
					var segmentLine = (LineSegment)segment;
					xml.WriteStartElement("Line");
					// Invariant culture writes '.' decimals whatever the locale, matching what
					// ZXml parses.
					xml.WriteAttributeString("X", segmentLine.Point.X.ToString(CultureInfo.InvariantCulture));
					xml.WriteAttributeString("Y", segmentLine.Point.Y.ToString(CultureInfo.InvariantCulture));
					xml.WriteEndElement();
				}
				if (segment is BezierSegment)
				{
					var segmentBezier = (BezierSegment)segment;
					xml.WriteStartElement("Bezier");
					xml.WriteAttributeString("X1", segmentBezier.Point1.X.ToString(CultureInfo.InvariantCulture));
					xml.WriteAttributeString("Y1", segmentBezier.Point1.Y.ToString(CultureInfo.InvariantCulture));
					xml.WriteAttributeString("X2", segmentBezier.Point2.X.ToString(CultureInfo.InvariantCulture));
					xml.WriteAttributeString("Y2", segmentBezier.Point2.Y.ToString(CultureInfo.InvariantCulture));
					xml.WriteAttributeString("X3", segmentBezier.Point3.X.ToString(CultureInfo.InvariantCulture));
					xml.WriteAttributeString("Y3", segmentBezier.Point3.Y.ToString(CultureInfo.InvariantCulture));
					xml.WriteEndElement();
				}
			}
			xml.WriteEndElement();
		}
		/// <summary>
		/// Takes the child nodes of a Segment element as written by Xml. A missing attribute or an
		/// unparsable number throws, and every segment is created stroked.
		/// </summary>
		public static Hranice ZXml(XmlNodeList xml)
		{
			var noveBody = new PathSegmentCollection();
			foreach (XmlNode segment in xml)
			{
				// Commas become points, so a value written as "1,5" still parses as 1.5.
				if (segment.Name == "Line")
					noveBody.Add(new LineSegment(new Point(double.Parse(segment.Attributes["X"].Value.Replace(",", "."), CultureInfo.InvariantCulture), double.Parse(segment.Attributes["Y"].Value.Replace(",", "."), CultureInfo.InvariantCulture)), true));
				else if (segment.Name == "Bezier")
					noveBody.Add(new BezierSegment(new Point(double.Parse(segment.Attributes["X1"].Value.Replace(",", "."), CultureInfo.InvariantCulture), double.Parse(segment.Attributes["Y1"].Value.Replace(",", "."), CultureInfo.InvariantCulture)),
													new Point(double.Parse(segment.Attributes["X2"].Value.Replace(",", "."), CultureInfo.InvariantCulture), double.Parse(segment.Attributes["Y2"].Value.Replace(",", "."), CultureInfo.InvariantCulture)),
													new Point(double.Parse(segment.Attributes["X3"].Value.Replace(",", "."), CultureInfo.InvariantCulture), double.Parse(segment.Attributes["Y3"].Value.Replace(",", "."), CultureInfo.InvariantCulture)), true));
			}
			return new Hranice(noveBody);
		}
	}
}
