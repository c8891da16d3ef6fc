/*
 * Builds a merged sync tree from two file trees and an optional tree from an earlier run. Merge
 * stores the case-sensitivity flag and a comparer in fields, creates the root node, and hands off
 * to RecursiveMerge, which reads those fields. RecursiveMerge sorts each side's child folders and
 * walks both sorted lists together. It pairs entries the comparer judges equal, adds one-sided
 * entries with null for the missing side, and recurses into each folder. Files get the same walk
 * without recursion, and each new node also receives the earlier run's child of the same name.
 */
using System;

namespace sync {
	public class TreeMerger {

		/// <summary>
		/// Set by Merge before any recursion, and RecursiveMerge uses it to order both sides, so
		/// RecursiveMerge must not run before Merge has set it.
		/// </summary>
		private NodeCompare _comparer;
		private bool _casesensitve;

		/// <summary>
		/// Left, right and previous are passed by ref to the SyncNode constructor and to the
		/// recursion, so the caller's variables may be replaced.
		/// </summary>
		public SyncNode Merge(ref FileNode left, ref FileNode right, ref SyncNode previous, bool casesensitive) {
			_casesensitve = casesensitive;
			_comparer = new NodeCompare(casesensitive);

			SyncNode root = new SyncNode(ref left, ref right, previous);
			RecursiveMerge(ref left, ref right, ref previous, ref root);
			return root;
		}

		/// <summary>
		/// Either side may be null. Its count then stays zero, so only the other side's entries are
		/// visited and the null side's lists are never read.
		/// </summary>
		private void RecursiveMerge(ref FileNode left, ref FileNode right, ref SyncNode previous, ref SyncNode root) {

			//'sort all folders

			int count_left = 0;
			int count_right = 0;

			if (left != null) {
				count_left = left.childfolders.Count;
				left.Sort(_casesensitve);
			}

			if (right != null) {
				count_right = right.childfolders.Count;
				right.Sort(_casesensitve);
			}

			//'walk all folders

			int i = 0; int j = 0;

			// Without a previous node, the name lookups below go to this empty list.
			SyncNodeList prevchild = new SyncNodeList();

			if (previous != null) {

				prevchild = previous.childfolders;
			}

			// Merge-join over two sorted lists. For example, with left [a, c] and right [b, c], a
			// sorts before b, so a is added left-only and i becomes 1. Then c sorts after b, so b
			// is added right-only and j becomes 1. Finally c equals c, so they are paired, both
			// indexes reach 2 and the loop ends.
			while ((i < count_left) & (j < count_right)) {

				int comp = _comparer.Compare(left.childfolders[i], right.childfolders[j]);

				if (comp == 0) {
                    //folder exists

                    SyncNode prev_i_j = (SyncNode)prevchild[left.childfolders[i].filename];

                    // The earlier run's entry is looked up by the left name, which the comparer
                    // has judged equal to the right name.
                    FileNode l = left.childfolders[i];
                    FileNode r = right.childfolders[j];
                    SyncNode n = root.AddChild(ref l, ref r, ref prev_i_j);
                    // AddChild takes the nodes by ref, so any replacement it makes is written back
                    // into the lists before recursing.
                    right.childfolders[j] = r;
                    left.childfolders[i] = l;
                    SyncNode newroot = n;

												// Despite the swapped variable names, the left child
												// still goes in the first slot and the right child
												// in the second.
												FileNode r2 = left.childfolders[i];
												FileNode l2 = right.childfolders[j];
												RecursiveMerge(ref r2, ref l2, ref prev_i_j, ref newroot);
												right.childfolders[j] = l2;
												left.childfolders[i] = r2;

                    i += 1;
                    j += 1;

				} else if (comp < 0) {
                    //folder only on left side

                    SyncNode prev_i = (SyncNode)prevchild[left.childfolders[i].filename];

                    // The left child goes in AddChild's first slot and null in the second,
                    // matching the left/right order used in the paired case.
                    FileNode r = left.childfolders[i];
                    FileNode l = null;
                    SyncNode n = root.AddChild(ref r, ref l, ref prev_i);
                    left.childfolders[i] = r;
                    SyncNode newroot = n;

                    FileNode r2 = left.childfolders[i];
                    FileNode l2 = null;
                    RecursiveMerge(ref r2, ref l2, ref prev_i, ref newroot);
                    left.childfolders[i] = r2;
                    i += 1;

                } else {
                    //folder only on right side

                    SyncNode prev_j = (SyncNode)prevchild[right.childfolders[j].filename];

                    // Null fills the first, left slot, so the right child keeps its side.
                    FileNode r = null;
                    FileNode l = right.childfolders[j];
                    SyncNode n = root.AddChild(ref r, ref l, ref prev_j);
                    right.childfolders[j] = l;
                    SyncNode newroot = n;

                    FileNode r2 = null;
                    FileNode l2 = right.childfolders[j];
                    RecursiveMerge(ref r2, ref l2, ref prev_j, ref newroot);
                    right.childfolders[j] = l2;
                    j += 1;
                }
            }

            // Once one list runs out, the rest of the other list has no partner and is added
            // one-sided, each still recursed into.
            while (i < count_left) {
                //left side remeining

                SyncNode prev_i = (SyncNode)prevchild[left.childfolders[i].filename];

                FileNode r = left.childfolders[i];
                FileNode l = null;
                SyncNode n = root.AddChild(ref r, ref l, ref prev_i);
                left.childfolders[i] = r;
                SyncNode newroot = n;

                FileNode r2 = left.childfolders[i];
                FileNode l2 = null;
                RecursiveMerge(ref r2, ref l2, ref prev_i, ref newroot);
                left.childfolders[i] = r2;
                i += 1;
            }

            while (j < count_right) {
                //right side remaining

                SyncNode prev_j = (SyncNode)prevchild[right.childfolders[j].filename];

                FileNode r = null;
                FileNode l = right.childfolders[j];
                SyncNode n = root.AddChild(ref r, ref l, ref prev_j);
                right.childfolders[j] = l;
                SyncNode newroot = n;

                FileNode r2 = null;
                FileNode l2 = right.childfolders[j];
                RecursiveMerge(ref r2, ref l2, ref prev_j, ref newroot);
                right.childfolders[j] = l2;
                j += 1;
            }

            // Reset both indexes and counts so the file pass starts from the beginning of both
            // file lists.
            i = 0; j = 0; count_left = 0; count_right = 0;

            //'walk all files!

            if (left != null) {
                count_left = left.childfiles.Count;
            }

            if (right != null) {
                count_right = right.childfiles.Count;
            }

            prevchild = new SyncNodeList();

            if (previous != null) {

                prevchild = previous.childfiles;
            }

            // Same merge-join as for folders, relying on both file lists already being in the
            // comparer's order. Files get nodes but no recursion.
            while ((i < count_left) & (j < count_right)) {

                int comp = _comparer.Compare(left.childfiles[i], right.childfiles[j]);

                if (comp == 0) {
                    //file exists

                    SyncNode prev_i_j = (SyncNode)prevchild[left.childfiles[i].filename];

                    FileNode l = left.childfiles[i];
                    FileNode r = right.childfiles[j];
                    SyncNode n = root.AddChild(ref l, ref r, ref prev_i_j);
                    right.childfiles[j] = r;
                    left.childfiles[i] = l;

                    i += 1;
                    j += 1;

                } else if (comp < 0) {
                    //file only on left side

                    SyncNode prev_i = (SyncNode)prevchild[left.childfiles[i].filename];

                    FileNode r = left.childfiles[i];
                    FileNode l = null;
                    SyncNode n = root.AddChild(ref r, ref l, ref prev_i);
                    left.childfiles[i] = r;

                    i += 1;

                } else {
                    //file only on right side

                    SyncNode prev_j = (SyncNode)prevchild[right.childfiles[j].filename];

                    FileNode r = null;
                    FileNode l = right.childfiles[j];
                    SyncNode n = root.AddChild(ref r, ref l, ref prev_j);
                    right.childfiles[j] = l;

                    j += 1;
                }
            }

            while (i < count_left) {
                //left side remeining

                SyncNode prev_i = (SyncNode)prevchild[left.childfiles[i].filename];

                FileNode r = left.childfiles[i];
                FileNode l = null;
                SyncNode n = root.AddChild(ref r, ref l, ref prev_i);
                left.childfiles[i] = r;

                i += 1;
            }

            // Leftover right-side files are added with null on the left.
            while (j < count_right) {
                //right side remainin

                SyncNode prev_j = (SyncNode)prevchild[right.childfiles[j].filename];

                FileNode r = null;
                FileNode l = right.childfiles[j];
                SyncNode n = root.AddChild(ref r, ref l, ref prev_j);
                right.childfiles[j] = l;

                j += 1;
            }
        } //function Recursivemerge
    }
}
