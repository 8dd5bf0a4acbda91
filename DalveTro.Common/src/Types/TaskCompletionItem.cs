/*
 * Pairs a value with a TaskCompletionSource created in the constructor, so whoever handles the
 * value can complete the Task that others await.
 */
using System.Threading.Tasks;

namespace DalveTro.Common.Types
{
    public class TaskCompletionItem<T>
    {
        public T Value { get; set; }

        public TaskCompletionSource<object> TaskCompletionSource { get; private set; }

        public TaskCompletionItem(T value)
        {
            this.Value = value;
            this.TaskCompletionSource = new TaskCompletionSource<object>();
        }
    }
}
