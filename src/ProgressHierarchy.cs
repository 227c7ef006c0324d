/*
 * Tracks progress as a tree. A node with an explicit value reports that value; any other node
 * reports the average of its children's progress, recomputed on each read. Parent walks up to the
 * root, so a leaf can reach the top-level total.
 */
using System;
using System.Collections;

namespace DiskAudit
{
    // progress is collated upwards from the children
    class ProgressHierarchy
    {
        private ProgressHierarchy m_parent = null;
        private ArrayList m_children = new ArrayList();
        private float? m_progress = null;

        #region Public Member Functions

        public void Add(ProgressHierarchy progress)
        {
            m_children.Add(progress);
            // Only the child's back-link is set. A node already under another parent stays in that
            // parent's list as well.
            progress.m_parent = this;
        }

        #endregion

        #region Public Properties

        public float Progress
        {
            get
            {
                if (m_progress == null)
                {
                    float childrenProgress = 0.0f;
                    int numChildren = m_children.Count;

                    if (numChildren > 0)
                    {
                        foreach (ProgressHierarchy child in m_children)
                        {
                            // Dividing each term by the count gives the mean: children at 1.0 and
                            // 0.5 give 0.5 + 0.25 = 0.75. No children gives 0.
                            childrenProgress += child.Progress / numChildren;
                        }
                    }

                    return childrenProgress;
                }
                else
                {
                    return (float)m_progress;
                }
            }
            set
            {
                // The setter takes a float, so once set, a node never returns to averaging its
                // children.
                m_progress = value;
            }
        }

        public ProgressHierarchy Parent
        {
            get
            {
                if (m_parent == null)
                {
                    return this;
                }
                else
                {
                    return m_parent.Parent;
                }
            }
        }

        public ArrayList Children
        {
            get { return m_children; }
        }

        #endregion
    }
}
