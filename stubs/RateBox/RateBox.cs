// Stands in for the rate-this-app box plug-in (PaperPlaneTools.RateBox): shows nothing; each
// request to show it is recorded in Shown.
using System.Collections.Generic;

namespace PaperPlaneTools
{
    public class RateBox
    {
        static RateBox mInstance;

        // stand-in only: one "Show" entry per request to show the box.
        public static List<string> Shown = new List<string>();

        public static RateBox Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new RateBox();
                return mInstance;
            }
        }

        public void Show()
        {
            Shown.Add("Show");
        }
    }
}
