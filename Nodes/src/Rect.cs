/*
 * Axis-aligned rectangle stored as two corners, with containment, inflation, size and translation
 * by a vector.
 */
namespace Nodes {
 public struct Rect {
  public Vector2 Min;
  public Vector2 Max;
  public Rect(Vector2 min, Vector2 max) : this() {
   Min= min;
   Max= max;}
  public static Rect FromBox(double x, double y, double width, double height)
   {return new Rect(new Vector2(x,y), new Vector2(x+width,y+height));}
  public bool Contains(Vector2 point)
   {return point.X>=Min.X && point.X<Max.X && point.Y2>=Min.Y2 && point.Y2<Max.Y2;}
  public Rect Inflate(double left, double top, double right, double bottom)
  {return new Rect(
      new Vector2(Min.X-left, Min.Y2-top), new Vector2(Max.X+right, Max.Y2+bottom));}
  public Vector2 Size {get {return Max-Min;}}
  public double Padding {get;}
  public bool IsEmpty {get {
    // Also true for inverted rectangles, where Max lies below Min on either axis.
    return Max.X<=Min.X || Max.Y2<=Min.Y2;}}
  public static Rect operator +(Rect rect, Vector2 offset)
  {return new Rect(rect.Min+offset, rect.Max+offset);}
 }
}
