using FB;

namespace Facebook
{
    /// <summary>
    /// iOS builds return the iOS Facebook implementation from the shared component factory.
    /// </summary>
    public class IOSFacebookLoader : CompiledFacebookLoader
    {
        protected override IFacebook fb
        {
            get
            {
                return FBComponentFactory.GetComponent<IOSFacebook>();
            }
        }
    }
}
