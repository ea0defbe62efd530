// Stand-in for the Xbox 360 controller: the .NET startup hook (DOTNET_STARTUP_HOOKS=.../GamePad.dll).
// It lets SDL keep joystick input without window focus, then, on a background thread, waits for the
// game to load MonoGame and start SDL, and plugs in the pads (VirtualPads). Nothing else is touched;
// in a process that never loads MonoGame the thread just waits.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

internal class StartupHook
{
    [DllImport("libc", EntryPoint = "setenv")]
    private static extern int SetEnv(string name, string value, int overwrite);

    public static void Initialize()
    {
        try
        {
            // SDL ignores joystick presses while no window of the process has keyboard focus.
            if (OperatingSystem.IsLinux())
                SetEnv("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1", 0);
        }
        catch (Exception)
        {
        }
        Thread thread = new Thread(Wait);
        thread.IsBackground = true;
        thread.Name = "GamePad stand-in";
        thread.Start();
    }

    private static void Wait()
    {
        while (!MonoGameLoaded())
            Thread.Sleep(50);
        try
        {
            VirtualPads.AttachWhenSdlStarts();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GamePad stand-in: " + e.Message);
        }
    }

    private static bool MonoGameLoaded()
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            if (assembly.GetName().Name == "MonoGame.Framework")
                return true;
        return false;
    }
}
