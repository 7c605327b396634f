/*
 * A lazily built tree node for monitored objects. Children are created from the wrapped object's
 * Children only when NodeChildren is first read. Their first check state comes from two static
 * settings shared by all nodes: under IsAdminGroup every child is checked, otherwise a child is
 * checked when RelateObjs has an entry with the same id. Both settings must therefore be set
 * before nodes expand. The static check, find and expand helpers walk NodeChildren, so they also
 * create any children that are not built yet.
 */
using IsFitBusiness.ObjM.Model;
using IsFitBusiness.User.jsObj;
using IsFitDomain.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JalneLix.Model
{
    public class ObjRelateMonitored : VirtualTreeNodeBase, IComboBoxTreeModel, INotifyPropertyChanged
    {
        #region 字段
        private bool isChecked = false;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private IList<ObjRelateMonitored> nodeChildren;
        private bool isExpanded;
        private bool isSelected;
        #endregion

        #region 属性
        /// <summary>
        /// Must be non-null whenever IsAdminGroup is false and a node with children is first
        /// expanded, because Find is called on it.
        /// </summary>
        internal static List<JsRelateObj> RelateObjs { set; get; }

        /// <summary>
        /// When true, every newly built child starts checked, whatever RelateObjs holds.
        /// </summary>
        internal static bool IsAdminGroup { set; get; }

        #region ComboBox项需要用到的属性

        public int ObjType { get; set; }


        public string DisplayName { get; set; }



        public string ObjId { get; set; }



        public string ObjName { get; set; }


        public string PId { get; set; }

        #endregion

        /// <summary>
        /// 对象
        /// </summary>
        public ObjMonitored ObjMonitored { get; set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public override IEnumerable NodeChildren
        {
            // Builds the children on first read and caches them. The setter passes the value to
            // the base and leaves this cached list unchanged.
            get
            {
                if (this.nodeChildren == null)
                {
                    this.GetNodeChildren();
                }
                return this.nodeChildren;
            }
            set
            {
                base.NodeChildren = value;
            }
        }
        /// <summary>
        /// Cleared after the first build that has children, so only that build applies the initial
        /// check states.
        /// </summary>
        private bool isFirstExpand = true;//自己是否第一次展开        
        private string nodeID = string.Empty;
        #endregion

        #region 构造方法
        /// <summary>
        /// ObjType is fixed at 2. DisplayName ends up as the object's name alone because the second
        /// assignment replaces the bracketed form. NodeID and ObjId both take the object's id.
        /// </summary>
        public ObjRelateMonitored(ObjMonitored objMonitored, ObjRelateMonitored pObjRelate)
        {
            this.ObjMonitored = objMonitored;
            this.DisplayName = string.Format("[{0}]{1}", objMonitored.Id, objMonitored.Name);
            this.Parent = pObjRelate;
            this.DisplayName = objMonitored.Name;
            this.NodeID = objMonitored.Id;
            ObjId = objMonitored.Id;
            ObjName = objMonitored.Name;
            PId = objMonitored.ParentId;
            ObjType = 2;
        }
        #endregion
        public string NodeID
        {
            get { return nodeID; }
            set { nodeID = value; }
        }
        #region 是否可见
        private bool isVisible = false;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }
        #endregion
        /// <summary>
        /// 节点是否展开
        /// </summary>
        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                this.isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
        /// <summary>
        /// 节点是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                this.isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        #region 全选，反选
        /// <summary>
        /// For each node that reports HasChildren, reads NodeChildren, which builds the children on
        /// first access. Checking a branch that was never expanded therefore creates its nodes
        /// before setting them.
        /// </summary>
        public static void CheckNode(IList<ObjRelateMonitored> lstItems, bool isCheck)
        {
            foreach (var item in lstItems)
            {
                item.IsChecked = isCheck;

                if (item.HasChildren)
                {
                    CheckNode(item.NodeChildren.Cast<ObjRelateMonitored>().ToList(), isCheck);
                }
            }
        }
        #endregion

        #region 获取子节点
        /// <summary>
        /// 获取此节点的所有子节点
        /// </summary>
        private void GetNodeChildren()
        {
            // Example: RelateObjs holds objId 5 and a child has Id "5", so objId.ToString() equals
            // it and the child starts checked. An object without children gives an empty list. The
            // result is ordered by Sort.
            this.nodeChildren = new List<ObjRelateMonitored>();
            //获取下级父节点
            if (ObjMonitored.Children.Count > 0)
            {
                foreach (var monitored in ObjMonitored.Children)
                {
                    ObjRelateMonitored itemMonitored = new ObjRelateMonitored(monitored, this);
                    if (isFirstExpand)
                    {
                        if (!IsAdminGroup)
                        {
                            if (RelateObjs.Find(item => item.objId.ToString().Equals(monitored.Id))!=null)
                            {
                                itemMonitored.IsChecked = true;
                            }
                        }
                        else
                        {
                            itemMonitored.IsChecked = true;
                        }
                    }
                    nodeChildren.Add(itemMonitored);
                }
                isFirstExpand = false;
            }
            nodeChildren = nodeChildren.OrderBy(item => item.Sort).ToList();
        }
        #endregion

        #region 根据对象ID查找对象
        /// <summary>
        /// Compares ObjId by ordinal string equality and searches depth first, building unexpanded
        /// children as it goes; returns null when nothing matches.
        /// </summary>
        public static ObjRelateMonitored GetMonitoredById(IList<ObjRelateMonitored> lstMonitoreds, string monitoredId)
        {
            if (lstMonitoreds.Count > 0)
            {
                foreach (var item in lstMonitoreds)
                {
                    if (item.ObjId == monitoredId)
                    {
                        return item;
                    }
                    else
                    {
                        if (item.HasChildren)
                        {
                            var itemSon = GetMonitoredById(item.NodeChildren.Cast<ObjRelateMonitored>().ToList(), monitoredId);
                            if (itemSon != null)
                            {
                                return itemSon;
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        #region 展开收起所有节点
        /// <summary>
        /// Sets IsExpanded across the whole tree. Reaching descendants builds any child lists that
        /// are not created yet.
        /// </summary>
        public static void ExpandOrCollapseAllNode(IList<ObjRelateMonitored> lstItems, bool isExpand)
        {
            if (lstItems != null)
            {
                foreach (var item in lstItems)
                {
                    if (item != null)
                    {
                        item.IsExpanded = isExpand;
                    }

                    if (item.HasChildren)
                    {
                        ExpandOrCollapseAllNode(item.NodeChildren.Cast<ObjRelateMonitored>().ToList(), isExpand);
                    }
                }
            }
        }
        #endregion
    }
}
