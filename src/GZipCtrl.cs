/*
 * Reads and writes a flat archive: a 16-byte header, then one 264-byte directory record per file,
 * then the files' bytes back to back. Pack writes all three parts in one pass, computing each
 * file's offset from the running total of sizes before any data is written. UnPack and isExist
 * reopen the archive, read the count at byte 4 and scan the records from byte 16 for a name that
 * matches ignoring case. Contents are copied as they are, without compression.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// One directory record as read back: name, byte size and absolute offset in the archive.
/// </summary>
public struct TRec
{
    public int offset;
    public int size;
    public string fname;

    public void Undefine()
    {
        offset = 0;
        size = 0;
        fname = "";
    }
}

public static class GZipStorage
{
    public static void Pack(string fname, ArrayList filelist)
    {
        using (var fs = new FileStream(fname, FileMode.Create, FileAccess.Write))
        {
            // ARCH
            byte[] buf = new byte[4];
            // Header: the four-byte tag, the file count, the offset where data starts, and four
            // zero bytes, sixteen in all.
            buf = Encoding.ASCII.GetBytes("ARCH");
            fs.Write(buf, 0, 4);

            int nums = filelist.Count;
            buf = BitConverter.GetBytes(nums);
            fs.Write(buf, 0, 4);

            // Data starts after the header and every 264-byte record (256 name bytes plus size and
            // offset): two files give 16 + 528 = 544.
            int offset = 16 + 264 * nums;
            buf = BitConverter.GetBytes(offset);
            fs.Write(buf, 0, 4);

            buf = new byte[4];
            fs.Write(buf, 0, 4);

            // File-list & data
            ArrayList targetlist = new ArrayList();
            foreach (string item in filelist)
            {
                // The name is zero-padded to 256 bytes, so its UTF-8 form must fit in 256 bytes;
                // only the file name is stored, not the path.
                byte[] buf_t = new byte[256];
                byte[] buf_t2 = Encoding.UTF8.GetBytes(Path.GetFileName(item));

                Array.Copy(buf_t2, buf_t, buf_t2.Length);
                fs.Write(buf_t, 0, 256);

                var f = new FileInfo(item);
                int fsize = (int)f.Length;

                buf = BitConverter.GetBytes(fsize);
                fs.Write(buf, 0, 4);

                buf = BitConverter.GetBytes(offset);
                fs.Write(buf, 0, 4);
                // Each offset is the previous one plus that file's size, so the bodies must follow
                // in the same list order.
                offset += fsize;

            }
            // body
            foreach (string item in filelist)
            {

                using (var file = new FileStream(item, FileMode.Open, FileAccess.Read))
                using (var memory = new MemoryStream())
                {
                    int p = 0;
                    byte[] buffer = new byte[1024];
                    while ((p = file.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, p);
                    }
                    file.Close();
                }
            }
            fs.Flush();
            fs.Close();
        }
    }

    public static byte[] UnPack(string aname, string fname)
    {
        Debug.Log("fname = " + fname);
        var src = new FileStream(aname, FileMode.Open, FileAccess.Read);
        byte[] ret = new byte[1024];
        using (src)
        {
            TRec rec = new TRec();
            // Position 4 skips the tag; the data-offset field is not read, since each record holds
            // its own offset.
            src.Position = 4;
            byte[] ibuf = new byte[4];
            byte[] buf = new byte[256];

            // ファイル情報取得
            src.Read(ibuf, 0, 4);
            int nums = BitConverter.ToInt32(ibuf, 0);

            src.Position = 16;
            for (int i = 0; i < nums; i++)
            {
                rec = new TRec();
                src.Read(buf, 0, 256);
                // Trailing zero padding is trimmed before the name is compared.
                rec.fname = Encoding.UTF8.GetString(buf).TrimEnd('\0');

                src.Read(ibuf, 0, 4);
                rec.size = BitConverter.ToInt32(ibuf, 0);
                src.Read(ibuf, 0, 4);
                rec.offset = BitConverter.ToInt32(ibuf, 0);
                // Name matching ignores case. Without a match, rec is emptied, so no entry's data
                // is returned.
                if (rec.fname.ToLower() == fname.ToLower())
                {
                    break;
                }
                rec.Undefine();
            }

            // ファイル情報であればロードする
            if (rec.size != 0)
            {
                // A size of zero means no match, so nothing is read and the 1024-byte zero-filled
                // buffer made above is returned; a matching empty entry gives that same buffer.
                src.Position = rec.offset;

                ret = new byte[rec.size];
                src.Read(ret, 0, rec.size);

            }
            src.Close();
        }
        return (ret);
    }

    /// <summary>
    /// Scans the directory the same way as UnPack and reports whether any entry name matches.
    /// </summary>
    public static bool isExist(string aname, string fname)
    {
        bool rslt = false;
        using (var src = new FileStream(aname, FileMode.Open, FileAccess.Read))
        {
            TRec rec = new TRec();
            src.Position = 4;
            byte[] ibuf = new byte[4];
            byte[] buf = new byte[256];
            src.Read(ibuf, 0, 4);
            int nums = BitConverter.ToInt32(ibuf, 0);
            src.Position = 16;
            for (int i = 0; i < nums; i++)
            {
                rec = new TRec();
                src.Read(buf, 0, 256);
                rec.fname = Encoding.UTF8.GetString(buf).TrimEnd('\0');

                src.Read(ibuf, 0, 4);
                rec.size = BitConverter.ToInt32(ibuf, 0);
                src.Read(ibuf, 0, 4);
                rec.offset = BitConverter.ToInt32(ibuf, 0);
                // The whole name must match, ignoring case, as in UnPack.
                if (rec.fname.ToLower() == fname.ToLower())
                {
                    rslt = true;
                    break;
                }
            }
            src.Close();
        }
        return (rslt);
    }

}
