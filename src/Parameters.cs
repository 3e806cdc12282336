/*
 * Turns the command-line arguments into eight flags, each off unless its switch appears. Matching
 * ignores case, so --NoLotto and --nolotto are the same, and repeating a switch changes nothing.
 */
using System;

namespace NationalLotteryScraper
{
    public class Parameters
    {
        public Parameters()
        {
        }

        public void ReadParameters(string[] args, out bool pauseWhenDone,
            out bool noVersionCheck, out bool noLotto, out bool noLottoPlus,
            out bool noPowerBall, out bool displayHelp, out bool noSendEmail,
            out bool fakeMail)
        {
            // We need to define the parameters that we can handle
            pauseWhenDone = false;
            noVersionCheck = false;
            noLotto = false;
            noLottoPlus = false;
            noPowerBall = false;
            noSendEmail = false;
            displayHelp = false;
            fakeMail = false;

            // Now step through the args, and compare them to the known parameters
            foreach (string arg in args)
            {
                switch(arg.ToLower())
                {
                    case "--pausewhendone":
                        pauseWhenDone = true;
                        break;

                    case "--noversioncheck":
                        noVersionCheck = true;
                        break;

                    case "--nolotto":
                        noLotto = true;
                        break;

                    case "--nolottoplus":
                        noLottoPlus = true;
                        break;

                    case "--nopowerball":
                        noPowerBall = true;
                        break;

                    case "--nosendemail":
                        noSendEmail = true;
                        break;

                    case "--fakemail":
                        fakeMail = true;
                        break;

                    case "--help":
                    case "-?":
                        displayHelp = true;
                        break;

                    default:
                        // The first unknown argument stops the loop with an ArgumentException.
                        // Flags set by earlier arguments keep their values in the caller, because
                        // out parameters write straight to its variables.
                        throw new ArgumentException("Unrecognised argument: " + arg);
                }
            }
        }
    }
}
