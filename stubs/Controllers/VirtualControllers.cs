// Stand-in for the Xbox 360 controllers: no input device can be made on these machines, so this component
// attaches four SDL virtual game controllers, which MonoGame's GamePad reads as it reads real ones, and
// drives one of them from the keyboard: A, B, X, Y; Enter for START, Backspace for BACK, the arrow keys for
// the D-pad. F1 to F4 choose the controller the keyboard drives. Tests hold buttons through hold().
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AvatarParty.Controllers
{
    public class VirtualControllers : GameComponent
    {
        // SDL's button order for a virtual game controller, and the Xbox 360 buttons they stand for.
        static readonly Buttons[] sdlButtons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };
        static readonly Keys[] keys = { Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Back, Keys.None, Keys.Enter,
            Keys.None, Keys.None, Keys.None, Keys.None, Keys.Up, Keys.Down, Keys.Left, Keys.Right };

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        readonly IntPtr[] joysticks = new IntPtr[4];
        readonly Buttons[] held = new Buttons[4];
        PlayerIndex keyboardController = PlayerIndex.One;

        public VirtualControllers(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            for (int i = 0; i < joysticks.Length; i++)
                joysticks[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, sdlButtons.Length, 0));
            Console.WriteLine("Controllers: the keyboard drives controller " + keyboardController + " (F1-F4 to change)");
        }

        // Holds these buttons down on a controller, beside what the keyboard presses, until the next call.
        public void hold(PlayerIndex controller, Buttons buttons)
        {
            held[(int)controller] = buttons;
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                if (keyboard.IsKeyDown(Keys.F1 + (int)i) && keyboardController != i)
                {
                    keyboardController = i;
                    Console.WriteLine("Controllers: the keyboard drives controller " + i);
                }

            for (int c = 0; c < joysticks.Length; c++)
                for (int b = 0; b < sdlButtons.Length; b++)
                {
                    bool down = (held[c] & sdlButtons[b]) != 0 || (c == (int)keyboardController && keys[b] != Keys.None && keyboard.IsKeyDown(keys[b]));
                    SDL_JoystickSetVirtualButton(joysticks[c], b, down ? (byte)1 : (byte)0);
                }
        }
    }
}
