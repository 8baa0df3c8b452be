namespace Alnotor.Printing.Labels
{
    public enum ImageSizeMode
    {
        Normal,
        StretchImage,
        ZoomImage
    }
}
