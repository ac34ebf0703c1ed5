// A small working replacement for the Ganss.Text package (Aho-Corasick search), which the package
// registry doesn't serve. It is written from the caller in src/ (PleaseW.StringSearchFast), not
// from the real library: a trie of the words with failure links, built again after each Add, that
// reports every occurrence of every word, overlapping ones included, with its start index.

using System.Collections.Generic;

namespace Ganss.Text
{
    /// <summary>One occurrence of a word: the word and the index in the text where it starts.</summary>
    public struct WordMatch
    {
        public int Index;
        public string Word;

        public override string ToString()
        {
            return Index + ":" + Word;
        }
    }

    public class AhoCorasick
    {
        private sealed class TrieNode
        {
            public readonly Dictionary<char, TrieNode> Next = new Dictionary<char, TrieNode>();
            public readonly List<string> Words = new List<string>();
            public TrieNode Fail;
        }

        private readonly TrieNode root = new TrieNode();
        private bool built;

        public AhoCorasick(IEnumerable<string> words)
        {
            foreach (string word in words)
            {
                Add(word);
            }
        }

        /// <summary>Adds a word; a word already added (or an empty one) changes nothing.</summary>
        public void Add(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return;
            }
            TrieNode node = root;
            foreach (char c in word)
            {
                if (!node.Next.TryGetValue(c, out TrieNode child))
                {
                    child = new TrieNode();
                    node.Next[c] = child;
                }
                node = child;
            }
            if (!node.Words.Contains(word))
            {
                node.Words.Add(word);
                built = false;
            }
        }

        /// <summary>Every occurrence of every word in the text, in order of where each ends.</summary>
        public IEnumerable<WordMatch> Search(string text)
        {
            if (text == null)
            {
                yield break;
            }
            if (!built)
            {
                Build();
            }
            TrieNode node = root;
            for (int i = 0; i < text.Length; i++)
            {
                TrieNode next;
                while (!node.Next.TryGetValue(text[i], out next) && node != root)
                {
                    node = node.Fail;
                }
                node = next ?? root;
                // The node's own word first, then the shorter words that end here too.
                for (TrieNode hit = node; hit != root; hit = hit.Fail)
                {
                    foreach (string word in hit.Words)
                    {
                        yield return new WordMatch { Index = i - word.Length + 1, Word = word };
                    }
                }
            }
        }

        // Breadth-first: each node's failure link is the longest proper suffix of its path that
        // is also a path in the trie.
        private void Build()
        {
            Queue<TrieNode> queue = new Queue<TrieNode>();
            root.Fail = root;
            foreach (TrieNode child in root.Next.Values)
            {
                child.Fail = root;
                queue.Enqueue(child);
            }
            while (queue.Count > 0)
            {
                TrieNode node = queue.Dequeue();
                foreach (KeyValuePair<char, TrieNode> edge in node.Next)
                {
                    TrieNode fail = node.Fail;
                    TrieNode target;
                    while (!fail.Next.TryGetValue(edge.Key, out target) && fail != root)
                    {
                        fail = fail.Fail;
                    }
                    edge.Value.Fail = target != null && target != edge.Value ? target : root;
                    queue.Enqueue(edge.Value);
                }
            }
            built = true;
        }
    }
}
