using System;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Generic stack implementation based on array, it's really bad implementation without any optimization for memory fragmentation and copy operations.
    /// But it's still better than Stack<T> in scope of this project.
    /// </summary>
    /// <typeparam name="T">Type of items</typeparam>
    public class ArrayStack<T>
    {
        /// <summary>
        /// Items occupy array[0..index); the top is array[index - 1].
        /// </summary>
        private T[] array;
        private int index = 0;

        public ArrayStack()
            : this(16)
        { }

        public ArrayStack(int size)
        {
            array = new T[size];
        }

        /// <summary>
        /// Size of the stack.
        /// </summary>
        public int Count
        {
            get { return index; }
        }

        /// <summary>
        /// Whether the stack is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return index <= 0; }
        }

        /// <summary>
        /// This method create one more item on top of the stack. It means that method call increase size of the stack.
        /// </summary>
        /// <param name="value">New item.</param>
        /// <returns>New item.</returns>
        public T Push(T value)
        {
			// Grows by doubling with a full copy; with the default 16, the 17th Push makes the
			// array 32 long.
			while (index >= array.Length)
			{
				var oldArray = array;

				array = new T[array.Length * 2];
				for(var i = 0; i < oldArray.Length; i++)
					array[i] = oldArray[i];
			}

            // Returns the pushed value so a push can be used inline.
            array[index++] = value;
            return value;
        }

        /// <summary>
        /// Remove one item from the top of the stack.
        /// </summary>
        /// <returns>Top item.</returns>
        public T Pop()
        {
            // Pop and Peek throw InvalidOperationException on an empty stack rather than returning
            // default.
            if (index <= 0)
                throw new InvalidOperationException(this.GetType() + " is empty");

            return array[--index];
        }

        /// <summary>
        /// Get top item in the stack.
        /// </summary>
        /// <returns>Top item.</returns>
        public T Peek()
        {
            if (index <= 0)
                throw new InvalidOperationException(this.GetType() + " is empty");

            return array[index - 1];
        }
		
        /// <summary>
        /// Item at index i.
        /// </summary>
        public T DebugGet(int i)
        {
            // Not checked against Count: returns whatever the slot holds, and throws
            // IndexOutOfRangeException beyond capacity.
            return array[i];
        }
    }
}
