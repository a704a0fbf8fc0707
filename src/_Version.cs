/*
 * Holds a three-part version number, parsed either from a dotted string or from the running
 * assembly's version, and compares two versions part by part. The text form and all comparisons
 * use only major, minor and build, while the revision is kept apart and is set only by the
 * parameterless constructor.
 */
using System;
using System.Reflection;

    public class _Version
    {
        protected int revision;

        public int major;
        public int minor;
        public int build;

        public _Version(string txt)
        {
            this.DecodeString(txt);
        }

        public _Version()
        {
            this.major = 0;
            this.minor = 0;
            this.build = 0;

            string fullname = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.DecodeString(fullname);
            this.revision = (int)System.Convert.ToUInt32(fullname.Split('.')[3]);
        }
        public override string ToString()
        {
            return this.text;
        }
        public string text
        {
            get
            {
                return this.major + "." + this.minor + "." + this.build;
            }
        }

        //decode the string to get the version
        public void DecodeString(string txt)
        {
            // For "1.2", major becomes 1 and minor 2 while build keeps its prior value; for "7"
            // only major is set; text without a dot that is not a number sets major to 0.
            if (txt.Contains(".") == true)
            {
                string[] split = txt.Split('.');
                if (split.Length > 1)
                {
                    this.major = (int)System.Convert.ToUInt32(split[0]);
                    this.minor = (int)System.Convert.ToUInt32(split[1]);
                    // The build is read only when there is a third part.
                    if (split.Length >= 3)
                        this.build = (int)System.Convert.ToUInt32(split[2]);
                }
            }
            else try// if there is no '.' decode the string as an integer
                {
                    this.major = (int)System.Convert.ToUInt32(txt);
                }
                catch (Exception)
                {
                    this.major = 0;
                }
        }

        public bool GreaterThan(ref _Version xver)
        {
            // The checks go from the most to the least significant part: 1.2.0 against 1.1.9 fails
            // the first test and passes the second, because minor 2 beats 1.
            if (this.major > xver.major) return true;
            if (this.major >= xver.major && this.minor > xver.minor) return true;
            if (this.major >= xver.major && this.minor >= xver.minor && this.build > xver.build) return true;
            return false;
        }
        public bool GreaterOrEqual(ref _Version xver)
        {
            if (this.Equal(ref xver)) return true;
            return this.GreaterThan(ref xver);
        }
        public bool Equal(ref _Version xver)
        {
            if (this.major == xver.major && this.minor == xver.minor && this.build == xver.build) return true;
            return false;
        }

    }
