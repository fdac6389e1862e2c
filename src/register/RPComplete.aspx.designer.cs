namespace Galsalor.register
{
    public partial class RPComplete
    {
        protected RHead RHead;
        protected RFooter RFooter;
    }
}
