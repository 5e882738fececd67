namespace Lumberjack
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Lumberjack game = new Lumberjack())
            {

                Globals.PC_CONTROLS = false;

                foreach (string arg in args)
                {
                    switch (arg)
                    {
                        case "-fullscreen":

                            game.Graphics.IsFullScreen = true;
                            break;

                        case "-debug":

                            Globals.DEBUG = true;
                            break;

                        case "-trial":

                            Globals.TRIAL = true;
                            break;

                        case "-nosave":

                            Globals.SaveGamesEnabled = false;
                            break;

                        case "-autotest":

                            AutoTester.Enabled = true;
                            break;
                    }
                }

                game.Run();
            }
        }
    }
#endif
}
