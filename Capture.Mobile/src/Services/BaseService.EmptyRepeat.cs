/*
 * Declares an empty abstract base class that user service derives from.
 */
namespace Capture.Mobile.Services
{
    public abstract class BaseService
    {
    }
}
