using System;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Generic queue implementation based on array, it's really bad implementation without any optimization for memory fragmentation and copy operations.
    /// But it's still better than Queue<T> in scope of this project.
    /// </summary>
    /// <typeparam name="T">Type of items</typeparam>
    public class ArrayQueue<T>
    {
        /// <summary>
        /// Items occupy array[0..index); index is both the count and the next free slot.
        /// </summary>
        private T[] array;
        private int index = 0;

        public ArrayQueue()
            : this(16)
        { }

        public ArrayQueue(int size)
        {
            array = new T[size];
        }

        /// <summary>
        /// Length of queue.
        /// </summary>
        public int Count
        {
            get { return index; }
        }
        
        /// <summary>
        /// Whether the queue is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return index <= 0; }
        }

        /// <summary>
        /// Create reference to value on top of the queue. It's quick operation if size of the queue is bigger than real load.
        /// </summary>
        /// <param name="value">New value</param>
        /// <returns>New value</returns>
        public T Enqueue(T value)
        {
			// Double the array while it is full
			while (index >= array.Length)
			{
				// Each pass doubles capacity and copies every old slot. Example: the 17th Enqueue
				// on the default 16 grows the array to 32.
				var oldArray = array;

				array = new T[array.Length * 2];
				for(var i = 0; i < oldArray.Length; i++)
					array[i] = oldArray[i];
			}

            // Returns the value passed in, so the call can be used inside an expression.
            array[index++] = value;
            return value;
        }

        /// <summary>
        /// Remove reference to the first value in the queue; the rest move down one place.
        /// </summary>
        /// <returns>First value.</returns>
        /// <exception cref="InvalidOperationException">If the queue is empty.</exception>
        public T Dequeue()
        {
            // Throws instead of returning default when empty.
            if (index <= 0)
                throw new InvalidOperationException(this.GetType() + " is empty");

            var value = array[0];
            index--;
            for (var i = 0; i < index; i++)
                array[i] = array[i + 1];
            return value;
        }
    }
}
