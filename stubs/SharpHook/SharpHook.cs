// Stand-in for SharpHook, the global keyboard hook of a PC. Here no keyboard is hooked: the host
// feeds the keys that it is given (Press, Type) to the hook, which raises its events only while it runs.
namespace SharpHook.Native
{
    public enum KeyCode : ushort
    {
        VcUndefined = 0,
        VcF1, VcF2, VcF3, VcF4, VcF5, VcF9, VcF10, VcF11, VcF12,
        VcBackspace, VcCapsLock, VcLeftShift, VcRightShift,
        VcHome, VcEnd, VcLeft, VcRight, VcUp, VcDown,
        VcNumPad2, VcNumPad4, VcNumPad6, VcNumPad8,
        VcNumPadAdd, VcNumPadSubtract, VcNumPadMultiply, VcNumPadEnter,
    }
}

namespace SharpHook
{
    using SharpHook.Native;

    public struct KeyboardEventData
    {
        public KeyCode KeyCode;
        public char KeyChar;
    }

    public class KeyboardHookEventArgs : EventArgs
    {
        public KeyboardHookEventArgs(KeyboardEventData data) { Data = data; }
        public KeyboardEventData Data { get; }
    }

    public class TaskPoolGlobalHook : IDisposable
    {
        readonly TaskCompletionSource stopped = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public event EventHandler<KeyboardHookEventArgs>? KeyPressed;
        public event EventHandler<KeyboardHookEventArgs>? KeyTyped;

        public bool IsRunning { get; private set; }

        public Task RunAsync()
        {
            IsRunning = true;
            return stopped.Task;
        }

        /// <summary>A key of the PC keyboard is pressed.</summary>
        public void Press(KeyCode key)
        {
            if (IsRunning) KeyPressed?.Invoke(this, new KeyboardHookEventArgs(new KeyboardEventData { KeyCode = key }));
        }

        /// <summary>Text is typed on the PC keyboard: each character is pressed, then typed.</summary>
        public void Type(string text)
        {
            foreach (var c in text)
            {
                Press(KeyCode.VcUndefined);
                if (IsRunning) KeyTyped?.Invoke(this, new KeyboardHookEventArgs(new KeyboardEventData { KeyChar = c }));
            }
        }

        public void Dispose()
        {
            IsRunning = false;
            stopped.TrySetResult();
        }
    }
}
