namespace Alnotor.Printing.Labels
{
    /// <summary>
    /// A glyph that paints itself on a Graphics whose origin is the glyph's top-left corner.
    /// </summary>
    public interface INativeDraw
    {
        void Render(System.Drawing.Graphics g, System.Drawing.SizeF dpiFactor);
    }
}
