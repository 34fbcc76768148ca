// Stand-in for WUL's product registration, a licence check: the product is not registered.
// Only a test's own call may set it.
namespace WUL.Reg
{
    public static class WSProductReg
    {
        public static bool Registered { get; internal set; }
    }
}
