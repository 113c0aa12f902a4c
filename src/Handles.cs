// The Win32 handle types of the original C++/CLI port: a handle is a pointer to one of these (HDC__*).
internal struct HDC__ { public int unused; }
internal struct HBITMAP__ { public int unused; }
internal struct HPEN__ { public int unused; }
internal struct HFONT__ { public int unused; }
