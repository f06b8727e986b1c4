namespace GarroRa
{
    /// <summary>
    /// wav图和frq图的分界线
    /// </summary>
  public  enum RadialDirection
    {
      leftToRight,
      RightToLeft

    }
}
