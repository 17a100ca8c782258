/*
 * Contract for picture storage: once initialised with user paths, it checks existence, reads and
 * writes bytes by name or hash in an optional folder, and copies files.
 */
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Pictures
{
    public interface IPictureManager
    {
        bool Exists(string name, string folder = null);
        void Init(IUserPaths userpath);
        byte[] ReadAllBytes(string name, string folder);
        void WriteAllBytes(string hash, byte[] data, string folder = null);
        void UseOriginal(string hash, string folder);
        void Copy(string originalFile, string hash);
    }
}
