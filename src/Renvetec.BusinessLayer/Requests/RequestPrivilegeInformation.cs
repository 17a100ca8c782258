/*
 * Holds a request privilege together with two flags, loggable and verified. The constructor sets
 * all three, and each stays publicly settable afterwards.
 */
namespace Renvetec.BusinessLayer.Requests
{
    public class RequestPrivilegeInformation
    {
        public Renvetec.BusinessLayer.Api.RequestPrivilege RequestPrivilege { get; set; }

        public bool IsLoggable { get; set; }

        public bool IsVerrified { get; set; }

        /// <summary>
        /// The arguments map in order: isLogable fills IsLoggable and isVerrified fills
        /// IsVerrified.
        /// </summary>
        public RequestPrivilegeInformation(Renvetec.BusinessLayer.Api.RequestPrivilege requestPrivilege, bool isLogable, bool isVerrified)
        {
            RequestPrivilege = requestPrivilege;
            IsLoggable = isLogable;
            IsVerrified = isVerrified;
        }
    }
}
