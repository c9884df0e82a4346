using MyFamily.Shared.Interfaces;

namespace FTM.Import.Import.FTW
{
    /// <summary>
    /// Summary of a legacy FTW/FBK family file. This build has no reader for that binary format,
    /// so Parse answers false and such a file is listed without a summary (README, "Left out").
    /// </summary>
    public class FTWStatReader
    {
        private readonly string _path;

        public FTWStatReader(string path)
        {
            _path = path;
        }

        public int Peoples { get; private set; }

        public string HomePerson { get; private set; }

        public Sex HomePersonSex { get; private set; }

        public bool Parse()
        {
            return false;
        }
    }
}
