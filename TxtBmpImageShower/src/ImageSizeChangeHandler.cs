/*
 * Callback signature that receives width and height as ImageSizeEventArgs and returns nothing.
 */
namespace TxtBmpImageShower
{
    public delegate void ImageSizeChangeHandler(ImageSizeEventArgs e);
}
