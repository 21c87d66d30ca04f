/// <summary>
/// Holds a three-part major.minor.micro version number and compares versions field by field, major
/// first, through the relational and equality operators.
/// </summary>
public class GrVersion {
    int mMajor;
    int mMinor;
    int mMicro;

    public GrVersion() {
        mMajor = 0;
        mMinor = 0;
        mMicro = 0;
    }

    public GrVersion(int major, int minor, int micro) {
        mMajor = major;
        mMinor = minor;
        mMicro = micro;
    }

    ~GrVersion() {
    }

    /// <summary>
    /// Accepts exactly three dot-separated integers: 1.2.3 succeeds, while 1.2 or 1.2.x returns
    /// false; fields are assigned only after every part parses, so a failed call leaves the old
    /// version intact.
    /// </summary>
    public bool setFromString(string version) {
        string[] arr = version.Split('.');

        int size = arr.Length;
        if (size != 3) {
            return false;
        }

        int[] intArr = new int[size];

        for (int i = 0; i < size; i++) {
            if (!int.TryParse(arr[i], out intArr[i])) {
                return false;
            }
        }

        mMajor = intArr[0];
        mMinor = intArr[1];
        mMicro = intArr[2];

        return true;
    }

    public int major => mMajor;

    public int minor => mMinor;

    public int micro => mMicro;

    /// <summary>
    /// Compares numbers, not text, so 1.10.0 is greater than 1.9.5 because minor 10 beats 9 before
    /// micro is looked at; returns -1, 0 or 1.
    /// </summary>
    static int compare(GrVersion left, GrVersion right) {

        if (left.major < right.major) {
            return -1;
        }

        if (left.major > right.major) {
            return 1;
        }

        if (left.minor < right.minor) {
            return -1;
        }

        if (left.minor > right.minor) {
            return 1;
        }

        if (left.micro < right.micro) {
            return -1;
        }

        if (left.micro > right.micro) {
            return 1;
        }

        return 0;
    }

    public static bool operator <(GrVersion left, GrVersion right) => compare(left, right) < 0;

    public static bool operator <=(GrVersion left, GrVersion right) => compare(left, right) <= 0;

    public static bool operator >(GrVersion left, GrVersion right) => compare(left, right) > 0;

    public static bool operator >=(GrVersion left, GrVersion right) => compare(left, right) >= 0;

    public static bool operator ==(GrVersion left, GrVersion right) => compare(left, right) == 0;

    public static bool operator !=(GrVersion left, GrVersion right) => compare(left, right) != 0;
}
