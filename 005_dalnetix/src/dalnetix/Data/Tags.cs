/*
 * Fixed-size collection of Tag addressed from 1, each slot starting as a new Tag with ID 0; a size
 * of zero or less yields an empty collection.
 */
namespace dalnetix.Data
{
    public sealed class Tags
    {
        private Tag[] tags;

        public Tags(int number)
        {
            tags = new Tag[number > 0 ? number : 0];

            for (int i = 0; i < number; i++)
            {
                tags[i] = new Tag();
            }
        }

        public Tag this[int i]
        {
            get
            {
                // Indices run from 1 to Length: for Tags(3), indices 1 to 3 work, while 0 and 4
                // read null and writes to them are ignored.
                if (!IsValidIndex(i))
                {
                    return null;
                }

                return tags[i - 1];
            }
            set
            {
                if (IsValidIndex(i))
                {
                    tags[i - 1] = value;
                }
            }
        }

        public bool IsEmpty
        {
            get { return tags.Length == 0; }
        }

        public bool IsValidIndex(int index)
        {
            return !IsEmpty && index > 0 && index <= tags.Length;
        }

        public int Length
        {
            get { return tags.Length; }
        }
    }
}
