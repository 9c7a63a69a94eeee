/*
 * Callback signature that receives a single integer wrapped in ImageSingleValueEventArgs.
 */
namespace TxtBmpImageShower
{
    public delegate void MaxLenChangeHandler(ImageSingleValueEventArgs e);
}
