// Device stand-in: this machine is not a rooted phone.
public static class RootChecker
{
    public static bool IsRootedDevice() => false;
}
