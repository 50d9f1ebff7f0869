using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AvatarParty.Controllers;
using AvatarParty.MainMenu;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AvatarParty.Tests
{
    // Runs the one Game1 of the test process as the player's start does (with the controller stand-in), on a
    // thread of its own. Tests act on the game between its frames through run(), and press buttons through
    // the virtual controllers. The game's request to close is counted, not carried out, so it keeps running.
    public sealed class GameHost
    {
        /// <summary>
        /// The one game of the process; the first test to touch GameHost starts it, and every test
        /// shares it, which is why the assembly turns off parallel tests.
        /// </summary>
        public static readonly GameHost instance = new GameHost();

        readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        VirtualControllers controllers;
        Exception failure;
        long frame;

        public int exitRequests;

        GameHost()
        {
            ManualResetEventSlim started = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Game1 game = new Game1())
                    {
                        // Frames run one after another without waiting for a fixed step, so waits
                        // counted in frames pass quickly.
                        game.IsFixedTimeStep = false;
                        controllers = new VirtualControllers(game);
                        game.Components.Add(controllers);
                        // Probe is added before StartSignal, so Probe's Update runs first within
                        // each frame.
                        game.Components.Add(new Probe(game, this));
                        game.Components.Add(new StartSignal(game, started));
                        game.Run();
                    }
                }
                catch (Exception e)
                {
                    // failure is set before started is signalled, so the constructor stops waiting
                    // at once and frames(10) throws with this exception inside.
                    failure = e;
                    started.Set();
                }
            });
            // A background thread, so the test process can end while game.Run() never returns.
            thread.IsBackground = true;
            thread.Start();
            // The result is not checked; if start takes longer, frames(10) below fails on its own
            // deadline or on failure.
            started.Wait(TimeSpan.FromSeconds(60));
            // Ten whole frames pass before any test acts on the game.
            frames(10);
        }

        class StartSignal : GameComponent
        {
            readonly ManualResetEventSlim started;
            public StartSignal(Microsoft.Xna.Framework.Game game, ManualResetEventSlim started) : base(game) { this.started = started; }
            public override void Update(GameTime gameTime) { started.Set(); }
        }

        class Probe : GameComponent
        {
            readonly GameHost host;
            public Probe(Microsoft.Xna.Framework.Game game, GameHost host) : base(game) { this.host = host; }

            public override void Update(GameTime gameTime)
            {
                if (Game1.shouldExit)
                {
                    Game1.shouldExit = false;
                    host.exitRequests++;
                }
                Action action;
                // Only the actions queued when the frame began are run. An action queued by
                // another action, such as atFrame's re-queued check, waits for the next frame.
                for (int queued = host.actions.Count; queued > 0 && host.actions.TryDequeue(out action); queued--)
                    action();
                // Counted after the actions, so frames(n) returns only after n whole Probe
                // updates.
                Interlocked.Increment(ref host.frame);
            }
        }

        // Runs f on the game's thread before its next frame, and returns what it gives.
        public T read<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            actions.Enqueue(() =>
            {
                try { result = f(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            // failure is passed as the inner exception, so a game that died shows why.
            if (!done.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The game stopped running", failure);
            if (error != null)
                throw new Exception("Failed on the game's thread", error);
            return result;
        }

        public void run(Action action)
        {
            read(() => { action(); return true; });
        }

        public void frames(int count)
        {
            // Counts from the frame now reached: with frame at 50, frames(4) waits until frame
            // reaches 54.
            long end = Interlocked.Read(ref frame) + count;
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (Interlocked.Read(ref frame) < end)
            {
                if (failure != null || DateTime.Now > deadline)
                    throw new TimeoutException("The game stopped running", failure);
                Thread.Sleep(1);
            }
        }

        // Waits, frame by frame, until the condition holds on the game's thread; false if it never does.
        public bool waitFor(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                // Each read waits for the next Probe update, so each check takes at least one
                // frame and maxFrames bounds the frames waited.
                if (read(condition))
                    return true;
            }
            return false;
        }

        // Runs action on the game's thread at the start of the first frame in which the condition holds, checking
        // every frame; false if it never holds within maxFrames.
        public bool atFrame(Func<bool> condition, Action action, int maxFrames = 300)
        {
            int left = maxFrames;
            bool held = false;
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Action check = null;
            check = () =>
            {
                try
                {
                    held = condition();
                    if (held)
                        action();
                }
                catch (Exception e) { error = e; }
                // left only goes down when the condition fails without error. With maxFrames 0 or
                // less, the condition is still checked once.
                if (held || error != null || --left <= 0)
                    done.Set();
                else
                    actions.Enqueue(check);
            };
            actions.Enqueue(check);
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The game stopped running", failure);
            if (error != null)
                throw new Exception("Failed on the game's thread", error);
            return held;
        }

        // Holds buttons down on controller one until the next hold; hold(0) lets go.
        public void hold(Buttons buttons)
        {
            run(() => controllers.hold(PlayerIndex.One, buttons));
        }

        // Presses and releases buttons on one of the virtual controllers, as a player's thumb would.
        public void press(PlayerIndex controller, Buttons buttons)
        {
            // Held for four frames and released for four, so the game sees the button down in at
            // least one frame and up again before the next press.
            run(() => controllers.hold(controller, buttons));
            frames(4);
            run(() => controllers.hold(controller, 0));
            frames(4);
        }

        public void press(Buttons buttons)
        {
            press(PlayerIndex.One, buttons);
        }

        // Back to "Press START", as the game's own soft reset takes it there, unless the game already waits there.
        public void toTitle()
        {
            // Fading to the title does not count as at the title until the fade handler is no
            // longer active.
            Func<bool> atTitle = () => GameFlowHandler.currentState == GameFlowHandler.State.MAIN_MENU && !field<bool>(typeof(FadeToTitleScreenHandler), "isActive")
                && state(typeof(TitleScreen)) == "PRESS_START";
            if (read(atTitle))
                return;
            run(() => Game1.softReset());
            Assert.True(waitFor(atTitle));
        }

        // Whether a menu has finished moving on and takes the player's buttons.
        public static bool menuReady(MenuObject menu)
        {
            // currentMenuState is a private field read by name; ToString gives the name of its
            // enum member.
            return typeof(MenuObject).GetField("currentMenuState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu).ToString() == "INTERACTIVE";
        }

        // The name of the state a handler of the game is in.
        public static string state(Type type)
        {
            return field<object>(type, "currentState").ToString();
        }

        // Reads a private static field of the game's own code.
        public static T field<T>(Type type, string name)
        {
            // GetValue(null) reads a static field. A wrong name makes GetField return null, and
            // this line throws.
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }
    }
}
