// Stand-in for the Xbox 360 controllers (a device no machine here has): SDL virtual game controllers
// plugged into the very SDL library MonoGame loaded (its own Sdl.NativeLibrary handle), so that
// GamePad.GetState(PlayerIndex.One..Four) reports them connected. Their buttons, triggers and sticks
// come from the keyboard (the pad chosen with F1-F4, see README) and from tests calling Press,
// Release, SetStick and SetTrigger. SDL applies the values on the game thread: each pad's Update
// callback runs inside SDL_JoystickUpdate, which MonoGame's event loop reaches every frame. Which
// joystick button, hat or axis feeds which controller element is read from the mapping SDL gives
// the pad (SDL 2.26 gives virtual pads the XInput layout with the dpad on a hat, later SDLs one
// button per element), so the same code serves either.
// Tests: create the Game, then call these on the thread that steps it (RunOneFrame); each call
// plugs in the pads up to the one named and runs MonoGame's SDL event loop once (RunOneFrame
// doesn't), so the next frame's GamePad.GetState sees the change.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

public static unsafe class VirtualPads
{
    public const int MaxPads = 4;

    private const uint InitGameController = 0x2000;
    private const uint KeyDown = 0x300;
    private const ushort TypeGameController = 1;

    // Game controller buttons and axes in SDL's order, with their names in SDL's mapping strings.
    private static readonly Buttons[] sdlButtons = {
        Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
        Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
        Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };
    private static readonly string[] buttonNames = {
        "a", "b", "x", "y", "back", "guide", "start", "leftstick", "rightstick", "leftshoulder", "rightshoulder",
        "dpup", "dpdown", "dpleft", "dpright" };
    private static readonly string[] axisNames = { "leftx", "lefty", "rightx", "righty", "lefttrigger", "righttrigger" };

    // The key map (SDL scancodes): see README "Start the game".
    private static readonly int[] keyCodes = {
        44, 40, 5, 27, 28, 42, 10, 20, 8, 29, 6, 9, 11,
        26, 4, 22, 7, 12, 13, 14, 15, 82, 81, 80, 79 };
    private static readonly Buttons[] keyButtons = {
        Buttons.A, Buttons.Start, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton,
        Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.LeftTrigger, Buttons.RightTrigger,
        Buttons.LeftStick, Buttons.RightStick,
        Buttons.LeftThumbstickUp, Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickDown, Buttons.LeftThumbstickRight,
        Buttons.RightThumbstickUp, Buttons.RightThumbstickLeft, Buttons.RightThumbstickDown, Buttons.RightThumbstickRight,
        Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };
    private const int KeyF1 = 58;
    private const int KeyUnplug = 24;  // U

    [StructLayout(LayoutKind.Sequential)]
    private struct VirtualJoystickDesc
    {
        public ushort Version, Type, Axes, ButtonCount, Hats, VendorId, ProductId, Padding;
        public uint ButtonMask, AxisMask;
        public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
    }

    private static readonly object gate = new object();
    private static readonly int[] instanceIds = { -1, -1, -1, -1 };
    private static readonly Buttons[] pressed = new Buttons[MaxPads];
    private static readonly Vector2[] leftSticks = new Vector2[MaxPads];
    private static readonly Vector2[] rightSticks = new Vector2[MaxPads];
    private static readonly float[] leftTriggers = new float[MaxPads];
    private static readonly float[] rightTriggers = new float[MaxPads];
    private static readonly IntPtr[] names = new IntPtr[MaxPads];
    private static readonly int[,] buttonTargets = new int[MaxPads, 15];  // joystick button, or -1
    private static readonly int[,] hatTargets = new int[MaxPads, 15];     // bit of hat 0, or 0
    private static readonly int[,] axisTargets = new int[MaxPads, 6];     // joystick axis, or -1
    private static readonly bool[] tapped = new bool[512];
    private static volatile int keyboardPad;

    private static IntPtr sdl;
    private static delegate* unmanaged[Cdecl]<uint, uint> wasInit;
    private static delegate* unmanaged[Cdecl]<VirtualJoystickDesc*, int> attachVirtualEx;
    private static delegate* unmanaged[Cdecl]<int, int> detachVirtual;
    private static delegate* unmanaged[Cdecl]<int> numJoysticks;
    private static delegate* unmanaged[Cdecl]<int, int> deviceInstanceId;
    private static delegate* unmanaged[Cdecl]<int, IntPtr> fromInstanceId;
    private static delegate* unmanaged[Cdecl]<IntPtr, int, short, int> setVirtualAxis;
    private static delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> setVirtualButton;
    private static delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> setVirtualHat;
    private static delegate* unmanaged[Cdecl]<int, byte*> mappingForDeviceIndex;
    private static delegate* unmanaged[Cdecl]<void*, void> free;
    private static delegate* unmanaged[Cdecl]<void> lockJoysticks;
    private static delegate* unmanaged[Cdecl]<void> unlockJoysticks;
    private static delegate* unmanaged[Cdecl]<int*, byte*> getKeyboardState;
    private static delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void> addEventWatch;
    private static delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void> delEventWatch;
    private static delegate* unmanaged[Cdecl]<byte*, byte*> getHint;
    private static delegate* unmanaged[Cdecl]<byte*, byte*, int> setHint;
    private static delegate* unmanaged[Cdecl]<byte*> getError;

    /// <summary>How many pads the setting BEFUDDLED_PADS asks for (1-4, default 1).</summary>
    public static int Setting
    {
        get
        {
            int count;
            if (!int.TryParse(Environment.GetEnvironmentVariable("BEFUDDLED_PADS"), out count))
                count = 1;
            return Math.Clamp(count, 1, MaxPads);
        }
    }

    /// <summary>Plugs in pads 0..count-1 (count 0: the setting) that aren't in yet. Call on the game's
    /// thread after the Game is created; runs MonoGame's SDL event loop so the game sees them at once.</summary>
    public static void Attach(int count = 0)
    {
        Plug(count <= 0 ? Setting : Math.Min(count, MaxPads));
        Pump();
    }

    /// <summary>Unplugs a pad (the controller is lost); Attach plugs it in again.</summary>
    public static void Unplug(int pad)
    {
        lock (gate)
            Detach(pad);
        Pump();
    }

    private static void Detach(int pad)
    {
        if (FindSdl() && instanceIds[pad] >= 0)
        {
            lockJoysticks();
            int index = DeviceIndex(instanceIds[pad]);
            if (index >= 0)
                detachVirtual(index);
            unlockJoysticks();
        }
        instanceIds[pad] = -1;
        Clear(pad);
    }

    // The unplug key: the keyboard's pad is pulled out, or plugged in again.
    private static void UnplugOrPlugKeyboardPad()
    {
        lock (gate)
        {
            int pad = keyboardPad;
            if (instanceIds[pad] >= 0)
            {
                Detach(pad);
                return;
            }
            lockJoysticks();
            try
            {
                AttachPad(pad);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GamePad stand-in: " + e.Message);
            }
            finally
            {
                unlockJoysticks();
            }
        }
    }

    /// <summary>Holds buttons down (any Buttons: face, shoulders, Back/Start/BigButton, stick clicks,
    /// DPad*, LeftTrigger/RightTrigger fully, Left/RightThumbstickUp.. fully).</summary>
    public static void Press(int pad, Buttons buttons)
    {
        Plug(pad + 1);
        pressed[pad] |= buttons;
        Pump();
    }

    /// <summary>Lets buttons go.</summary>
    public static void Release(int pad, Buttons buttons)
    {
        Plug(pad + 1);
        pressed[pad] &= ~buttons;
        Pump();
    }

    /// <summary>Sets a stick (Buttons.LeftStick or Buttons.RightStick), XNA's way: x right, y up, -1..1.</summary>
    public static void SetStick(int pad, Buttons stick, Vector2 value)
    {
        Plug(pad + 1);
        if (stick == Buttons.RightStick)
            rightSticks[pad] = value;
        else
            leftSticks[pad] = value;
        Pump();
    }

    /// <summary>Sets a trigger (Buttons.LeftTrigger or Buttons.RightTrigger), 0..1.</summary>
    public static void SetTrigger(int pad, Buttons trigger, float value)
    {
        Plug(pad + 1);
        if (trigger == Buttons.RightTrigger)
            rightTriggers[pad] = value;
        else
            leftTriggers[pad] = value;
        Pump();
    }

    private static void Plug(int count)
    {
        lock (gate)
        {
            if (!FindSdl())
                throw new InvalidOperationException("GamePad stand-in: create the MonoGame Game before using the pads.");
            AttachLocked(count);
        }
    }

    // The startup hook's thread, once MonoGame is loaded: wait for it to start SDL's game controllers,
    // then plug in.
    internal static void AttachWhenSdlStarts()
    {
        try
        {
            while (true)
            {
                lock (gate)
                {
                    if (FindSdl() && (wasInit(InitGameController) & InitGameController) != 0)
                    {
                        AttachLocked(Setting);
                        break;
                    }
                }
                Thread.Sleep(20);
            }
            Console.Error.WriteLine("GamePad stand-in: " + Setting + " pad(s) plugged in; the keyboard drives pad 1 (F1-F4 choose).");
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GamePad stand-in: " + e.Message);
        }
    }

    private static void Clear(int pad)
    {
        pressed[pad] = 0;
        leftSticks[pad] = rightSticks[pad] = Vector2.Zero;
        leftTriggers[pad] = rightTriggers[pad] = 0f;
    }

    // MonoGame's own handle to SDL, once its Game exists (the Sdl class loads the library).
    private static bool FindSdl()
    {
        if (sdl != IntPtr.Zero)
            return true;
        Assembly monoGame = typeof(Game).Assembly;
        PropertyInfo instance = typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        if (instance == null || instance.GetValue(null) == null)
            return false;
        IntPtr handle = (IntPtr)monoGame.GetType("Sdl", true).GetField("NativeLibrary", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
        if (handle == IntPtr.Zero)
            return false;
        wasInit = (delegate* unmanaged[Cdecl]<uint, uint>)Export(handle, "SDL_WasInit");
        attachVirtualEx = (delegate* unmanaged[Cdecl]<VirtualJoystickDesc*, int>)Export(handle, "SDL_JoystickAttachVirtualEx");
        detachVirtual = (delegate* unmanaged[Cdecl]<int, int>)Export(handle, "SDL_JoystickDetachVirtual");
        numJoysticks = (delegate* unmanaged[Cdecl]<int>)Export(handle, "SDL_NumJoysticks");
        deviceInstanceId = (delegate* unmanaged[Cdecl]<int, int>)Export(handle, "SDL_JoystickGetDeviceInstanceID");
        fromInstanceId = (delegate* unmanaged[Cdecl]<int, IntPtr>)Export(handle, "SDL_JoystickFromInstanceID");
        setVirtualAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)Export(handle, "SDL_JoystickSetVirtualAxis");
        setVirtualButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)Export(handle, "SDL_JoystickSetVirtualButton");
        setVirtualHat = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)Export(handle, "SDL_JoystickSetVirtualHat");
        mappingForDeviceIndex = (delegate* unmanaged[Cdecl]<int, byte*>)Export(handle, "SDL_GameControllerMappingForDeviceIndex");
        free = (delegate* unmanaged[Cdecl]<void*, void>)Export(handle, "SDL_free");
        lockJoysticks = (delegate* unmanaged[Cdecl]<void>)Export(handle, "SDL_LockJoysticks");
        unlockJoysticks = (delegate* unmanaged[Cdecl]<void>)Export(handle, "SDL_UnlockJoysticks");
        getKeyboardState = (delegate* unmanaged[Cdecl]<int*, byte*>)Export(handle, "SDL_GetKeyboardState");
        addEventWatch = (delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void>)Export(handle, "SDL_AddEventWatch");
        delEventWatch = (delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void>)Export(handle, "SDL_DelEventWatch");
        getHint = (delegate* unmanaged[Cdecl]<byte*, byte*>)Export(handle, "SDL_GetHint");
        setHint = (delegate* unmanaged[Cdecl]<byte*, byte*, int>)Export(handle, "SDL_SetHint");
        getError = (delegate* unmanaged[Cdecl]<byte*>)Export(handle, "SDL_GetError");
        sdl = handle;
        return true;
    }

    private static IntPtr Export(IntPtr handle, string name)
    {
        IntPtr address;
        if (!NativeLibrary.TryGetExport(handle, name, out address))
            throw new InvalidOperationException("GamePad stand-in: the SDL MonoGame loaded has no " + name + " (SDL 2.24 or later is needed).");
        return address;
    }

    private static int DeviceIndex(int instanceId)
    {
        int count = numJoysticks();
        for (int i = 0; i < count; i++)
            if (deviceInstanceId(i) == instanceId)
                return i;
        return -1;
    }

    private static void AttachLocked(int count)
    {
        if ((wasInit(InitGameController) & InitGameController) == 0)
            throw new InvalidOperationException("GamePad stand-in: MonoGame has not started SDL's game controllers.");
        fixed (byte* name = "SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS\0"u8, one = "1\0"u8)
        {
            byte* value = getHint(name);
            if (value == null || value[0] != (byte)'1')
                setHint(name, one);
        }
        lockJoysticks();
        try
        {
            bool restarted = false;
            for (int pad = 0; pad < MaxPads; pad++)
                if (instanceIds[pad] >= 0 && DeviceIndex(instanceIds[pad]) < 0)
                {
                    // SDL was shut down and started again (a new Game): the old pads are gone.
                    instanceIds[pad] = -1;
                    Clear(pad);
                    restarted = true;
                }
            bool any = false;
            for (int pad = 0; pad < MaxPads; pad++)
                any |= instanceIds[pad] >= 0;
            if (!any || restarted)
            {
                delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int> watch = &OnEvent;
                delEventWatch((IntPtr)watch, IntPtr.Zero);
                addEventWatch((IntPtr)watch, IntPtr.Zero);
            }
            for (int pad = 0; pad < count; pad++)
                if (instanceIds[pad] < 0)
                    AttachPad(pad);
        }
        finally
        {
            unlockJoysticks();
        }
    }

    // Plugs in one pad; SDL's joysticks are locked.
    private static void AttachPad(int pad)
    {
        if (names[pad] == IntPtr.Zero)
            names[pad] = Marshal.StringToHGlobalAnsi("Xbox 360 Controller (virtual pad " + (pad + 1) + ")");
        delegate* unmanaged[Cdecl]<IntPtr, void> update = &OnUpdate;
        VirtualJoystickDesc desc = new VirtualJoystickDesc();
        desc.Version = 1;
        desc.Type = TypeGameController;
        desc.Axes = (ushort)axisNames.Length;
        desc.ButtonCount = (ushort)sdlButtons.Length;
        desc.Hats = 1;
        desc.ButtonMask = (1u << sdlButtons.Length) - 1;
        desc.AxisMask = (1u << axisNames.Length) - 1;
        desc.Name = names[pad];
        desc.UserData = (IntPtr)pad;
        desc.Update = (IntPtr)update;
        int index = attachVirtualEx(&desc);
        if (index < 0)
            throw new InvalidOperationException("GamePad stand-in: SDL_JoystickAttachVirtualEx failed: " + Marshal.PtrToStringUTF8((IntPtr)getError()));
        ReadMapping(pad, index);
        instanceIds[pad] = deviceInstanceId(index);
    }

    // Reads "a:b0,dpup:h0.1,lefttrigger:a2,..." into the pad's targets.
    private static void ReadMapping(int pad, int index)
    {
        byte* text = mappingForDeviceIndex(index);
        if (text == null)
            throw new InvalidOperationException("GamePad stand-in: SDL gave the virtual pad no game controller mapping.");
        string mapping = Marshal.PtrToStringUTF8((IntPtr)text);
        free(text);
        for (int i = 0; i < buttonNames.Length; i++)
        {
            buttonTargets[pad, i] = -1;
            hatTargets[pad, i] = 0;
        }
        for (int i = 0; i < axisNames.Length; i++)
            axisTargets[pad, i] = -1;
        foreach (string element in mapping.Split(','))
        {
            string[] pair = element.Split(':');
            if (pair.Length != 2 || pair[1].Length < 2)
                continue;
            string source = pair[1].Substring(1);
            int button = Array.IndexOf(buttonNames, pair[0]);
            int axis = Array.IndexOf(axisNames, pair[0]);
            int number;
            if (button >= 0 && pair[1][0] == 'b' && int.TryParse(source, out number))
                buttonTargets[pad, button] = number;
            else if (button >= 0 && pair[1][0] == 'h' && source.StartsWith("0.") && int.TryParse(source.Substring(2), out number))
                hatTargets[pad, button] = number;
            else if (axis >= 0 && pair[1][0] == 'a' && int.TryParse(source, out number))
                axisTargets[pad, axis] = number;
        }
    }

    // Runs MonoGame's SDL event loop once (as every frame of Game.Run does; Game.RunOneFrame doesn't):
    // new pads reach GamePad, and SDL_JoystickUpdate applies the values through OnUpdate.
    private static void Pump()
    {
        object game = typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
        if (game == null)
            return;
        object platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(game);
        if (platform == null)
            return;
        MethodInfo loop = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        if (loop != null)
            loop.Invoke(platform, null);
    }

    // SDL event watch (game thread, as events arrive): F1-F4 choose the pad, U unplugs it or plugs it in
    // again, and a key pressed and let go between two frames still counts as pressed for one.
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    private static int OnEvent(IntPtr userData, IntPtr sdlEvent)
    {
        if (*(uint*)sdlEvent == KeyDown)
        {
            int scancode = *(int*)((byte*)sdlEvent + 16);
            if (scancode >= KeyF1 && scancode < KeyF1 + MaxPads && instanceIds[scancode - KeyF1] >= 0)
                keyboardPad = scancode - KeyF1;
            else if (scancode == KeyUnplug && *((byte*)sdlEvent + 13) == 0)
                UnplugOrPlugKeyboardPad();
            else if (scancode >= 0 && scancode < tapped.Length)
                tapped[scancode] = true;
        }
        return 1;
    }

    // The pad's Update callback, inside SDL_JoystickUpdate on the game thread: set the virtual values
    // from the test's state and, for the keyboard's pad, the keys held or tapped since the last update.
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    private static void OnUpdate(IntPtr userData)
    {
        try
        {
            int pad = (int)userData;
            IntPtr joystick = fromInstanceId(instanceIds[pad]);
            if (joystick == IntPtr.Zero)
                return;
            Buttons buttons = pressed[pad];
            if (pad == keyboardPad)
            {
                int count;
                byte* keys = getKeyboardState(&count);
                for (int i = 0; i < keyCodes.Length; i++)
                    if ((keyCodes[i] < count && keys[keyCodes[i]] != 0) || tapped[keyCodes[i]])
                        buttons |= keyButtons[i];
                Array.Clear(tapped);
            }
            int hat = 0;
            for (int i = 0; i < sdlButtons.Length; i++)
            {
                bool down = (buttons & sdlButtons[i]) != 0;
                if (buttonTargets[pad, i] >= 0)
                    setVirtualButton(joystick, buttonTargets[pad, i], (byte)(down ? 1 : 0));
                if (down)
                    hat |= hatTargets[pad, i];
            }
            setVirtualHat(joystick, 0, (byte)hat);
            Vector2 left = Direction(buttons, Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight, Buttons.LeftThumbstickDown, Buttons.LeftThumbstickUp, leftSticks[pad]);
            Vector2 right = Direction(buttons, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight, Buttons.RightThumbstickDown, Buttons.RightThumbstickUp, rightSticks[pad]);
            short[] values = {
                Axis(left.X), Axis(-left.Y), Axis(right.X), Axis(-right.Y),
                Trigger((buttons & Buttons.LeftTrigger) != 0 ? 1f : leftTriggers[pad]),
                Trigger((buttons & Buttons.RightTrigger) != 0 ? 1f : rightTriggers[pad]) };
            for (int i = 0; i < values.Length; i++)
                if (axisTargets[pad, i] >= 0)
                    setVirtualAxis(joystick, axisTargets[pad, i], values[i]);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GamePad stand-in: " + e.Message);
        }
    }

    // A stick held by direction buttons goes all the way (diagonals on the unit circle); else the set value.
    private static Vector2 Direction(Buttons buttons, Buttons left, Buttons right, Buttons down, Buttons up, Vector2 value)
    {
        Vector2 direction = new Vector2(
            ((buttons & right) != 0 ? 1f : 0f) - ((buttons & left) != 0 ? 1f : 0f),
            ((buttons & up) != 0 ? 1f : 0f) - ((buttons & down) != 0 ? 1f : 0f));
        if (direction == Vector2.Zero)
            return value;
        direction.Normalize();
        return direction;
    }

    // SDL's axis range is -32768..32767, which MonoGame divides back by 32768 or 32767.
    private static short Axis(float value)
    {
        value = Math.Clamp(value, -1f, 1f);
        return (short)(value < 0f ? Math.Round(value * 32768f) : Math.Round(value * 32767f));
    }

    // A virtual trigger axis rests at -32768; the game controller layer maps -32768..32767 to 0..1.
    private static short Trigger(float value)
    {
        return (short)Math.Round(-32768f + Math.Clamp(value, 0f, 1f) * 65535f);
    }
}
