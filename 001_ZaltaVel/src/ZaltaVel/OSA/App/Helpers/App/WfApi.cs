/*
 * Declares an empty class in the app helpers namespace, with no members.
 */
namespace ZaltaVel.OSA.App.Helpers.App
{
    public class WfApi
    {
        
    }
}
