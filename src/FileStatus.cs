/*
 * SKELETON (lead): compile surface only; the helpers issue fills the body.
 */
using System;

namespace GarroRa
{
    public class FileStatus
    {
        public static int FileIsOpen(string path) { throw new NotImplementedException("skeleton"); }
    }
}
