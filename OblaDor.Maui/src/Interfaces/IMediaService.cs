/*
 * Declares picking a photo asynchronously and returning its contents as a byte array.
 */
using System.Threading.Tasks;

namespace OblaDor.Maui.Interfaces                                 
{
    public interface IMediaService
    {
       Task<byte[]> PickPhotoAsync();
    }
}
