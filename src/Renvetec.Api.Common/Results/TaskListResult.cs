/*
 * IResult returning an array of TaskItemInfo in TaskArrays with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class TaskListResult : IResult
    {
        public TaskItemInfo[] TaskArrays { get; set; }

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
