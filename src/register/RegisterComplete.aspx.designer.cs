namespace Galsalor.register
{
    public partial class RegisterComplete
    {
        protected RHead RHead;
        protected RFooter RFooter;
    }
}
