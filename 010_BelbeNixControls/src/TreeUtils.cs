/*
 * Helpers for a WinForms TreeView that find, list, order and expand nodes. Two path styles are
 * used. GetNodePath and FindNodeByPath join node texts with PathDelimiter. GetLeafNodes and
 * ShowLeafNodes use FullPath with "|", and GetLeafNodes sets that separator on the tree. The leaf
 * and tag collectors treat a collapsed node as a leaf, so GetAllLeafNodes or GetAllLeafNodeTags
 * records how far the tree is expanded. ShowLeafNodes or ShowLeafNodesByTag later re-expands every
 * ancestor of each recorded node.
 */
namespace BelbeNix.Controls
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.Collections.ObjectModel;
	using System.Text;
	/// <summary>
	/// 树相关的工具类
	/// </summary>
	public class TreeUtils
	{
		/// <summary>
		/// Shared and writable: a path built by GetNodePath only splits back correctly in
		/// FindNodeByPath if this value is unchanged between the two calls.
		/// </summary>
		public static  char  PathDelimiter = '\x000D';//回车
		/// <summary>
		/// 取得完整的节点文本路径
		/// <para>节点8级</para>
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static string GetNodePath(TreeNode node) {
            if(node == null) {return "";}
            //以System.Text.StringBuilder为缓冲区拼接字符串，减少创建新对象消耗的时间和内存
		    StringBuilder path=new StringBuilder(node.Text);
		    // Climbs to the root, putting each ancestor's text and the delimiter in front, so the
		    // result runs from root to node, e.g. "Root" + delimiter + "Child" for a first-level
		    // child.
		    while(node.Parent != null) {
		        node=node.Parent;
                //用这个字符当分隔符，回车符
		        path.Insert(0,node.Text+TreeUtils.PathDelimiter);
		    }
		    return path.ToString();
		}
		
		///<summary>
		///根据节点路径取得节点
        ///<para>8级</para>
		///</summary>
		public static TreeNode FindNodeByPath(TreeView tree, string path){ 
			if(tree == null || path == null || path.Length == 0) {
                return null;
            }
			// Each segment must equal a node's Text exactly, with no trimming, unlike
			// FindNodeByFullPath.
			string[] texts=path.Split(TreeUtils.PathDelimiter);
            TreeNode node =null;
            //找根节点
            for(int i=0;i<tree.Nodes.Count;i++) {
                // Only the top-level nodes are searched for the first segment; if several share a
                // text, the first one wins.
                if(tree.Nodes[i].Text==texts[0]){
                    //逐级向下查找子节点
                    node=tree.Nodes[i];
                    break;
                }
            }

            if(node == null){
                return null;
            } 

            //循环查找分节点,从第二层开始
            for(int i=1;i<texts.Length;i++){
                bool find=false;
                for(int j=0;j<node.Nodes.Count;j++) {
                    if(node.Nodes[j].Text==texts[i]) {
                        node =node.Nodes[j];
                        //展开该节点
                        node.Expand();
                        find = true;
                        break;
                    }
                }
                if(!find) {
                    return null;
                }

            }
            return node;
        }
	
		/// <summary>
		/// 水平滚动条滚动（New）
		/// </summary>
		/// <param name="tree"></param>
		public static void HorizontalScroll(TreeView tree)
		{
			//横向滚动条的高度刷新
			User32.SendMessage(tree.Handle,0x0114,6,-1);
		}


		/// <summary>
		/// 取得树的所有节点
		/// </summary>
		/// <param name="tree"></param>
		/// <param name="allnodes"></param>
		/// <returns></returns>
		public static void GetAllNodes(TreeView tree,IList allnodes)
		{
			// Results are appended to the caller's list, which is not cleared first; nodes come in
			// depth-first pre-order.
			for(int i =0; i < tree.Nodes.Count; i++)
			{
				GetSubNodes(tree.Nodes[i],allnodes);
			}
		}

		/// <summary>
		/// 取得所有子节点（New）
		/// </summary>
		/// <param name="node"></param>
		/// <param name="allnodes"></param>
		public static void GetSubNodes(TreeNode node,IList allnodes)
		{
			// The node is added before its children, so a parent always comes ahead of its
			// descendants.
			allnodes.Add(node);
			foreach(TreeNode subnode in node.Nodes)
			{
				TreeUtils.GetSubNodes(subnode,allnodes);
			}
		}

		/// <summary>
		/// 递归取得所有叶子节点路径
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static IList GetAllLeafNodes(TreeView tree)
		{
			Collection<string> leafNodes = new Collection<string>();
			foreach(TreeNode node in tree.Nodes)
			{
				GetLeafNodes(tree,node,leafNodes);
			}
			return leafNodes;
		}

		/// <summary>
		/// 递归取得所有叶子节点路径
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static void GetLeafNodes(TreeView tree,TreeNode node,IList leafNodes)
		{
			// Changes the tree's PathSeparator as a side effect, so FullPath below and the "|"
			// lookup in ShowLeafNodes agree.
			tree.PathSeparator = "|"; //分隔符号
			// A collapsed node counts as a leaf, so its hidden children are not listed and the
			// recorded paths mark where expansion stopped.
			if (node.Nodes == null || node.Nodes.Count == 0 || node.IsExpanded == false)
			{
				//叶子节点
				leafNodes.Add(node.FullPath);//node路径
				return;
			}

			foreach(TreeNode subnode in node.Nodes)
			{
				GetLeafNodes(tree,subnode,leafNodes);
			}
		}

		/// <summary>
		/// 展开叶子节点
		/// </summary>
		public static void ShowLeafNodes(TreeView tree,IList leafNodes)
		{
			if(leafNodes == null)
			{
				return;
			}
			foreach (string leafNode  in leafNodes)
			{
				// The paths are expected in the "|"-separated FullPath form made by GetLeafNodes;
				// paths that are not found are skipped.
				TreeNode node = FindNodeByFullPath(tree,leafNode,"|");
				if(node != null)
				{
					//从下向上展开节点
					ArrayList list = new ArrayList();
					TreeNode parent = node;
					while(parent.Parent != null)
					{
						list.Add(parent.Parent);
						parent = parent.Parent;
					}
					// The ancestors were collected bottom-up, so walking the list backwards
					// expands from the top level down to the direct parent; the found node itself
					// is not expanded.
					for (int i = (list.Count - 1)  ; i > -1; i--)
					{
						((TreeNode)list[i]).Expand();
					}
				}
			}
		}

		public static TreeNode FindNode(TreeNode parentNode,string text)
		{
			// Only direct children are checked, with exact text; the first match is returned.
			foreach(TreeNode node in parentNode.Nodes)
			{
				if (node.Text == text) {return node;}
			}
			return null;
		}

		/// <summary>
		/// 根据包含路径，取得节点
		/// </summary>
		/// <param name="tree"></param>
		/// <param name="fullPath"></param>
		/// <param name="delimiter"></param>
		/// <returns></returns>
		public static TreeNode FindNodeByFullPath(TreeView tree,string fullPath,string delimiter)
		{
			TreeNode node = null;
			foreach(TreeNode nd in tree.Nodes) 
			{
				// Each top-level node is tried as the root of the path; the first one that
				// resolves is returned.
				node = TreeUtils.FindNodeByFullPath(nd,fullPath,delimiter);
				if(node != null) {break;}
			}
			return node;
		}

		/// <summary>
		/// 根据包含路径，取得节点（New）
		/// </summary>
		/// <param name="node"></param>
		/// <param name="path"></param>
		/// <param name="delimiter"></param>
		/// <returns></returns>
		public static TreeNode FindNodeByFullPath(TreeNode node,string fullPath,string delimiter)
		{
			if(node == null) {return null;}
			// The delimiter must be one character, and StartsWith is only a quick filter; the
			// exact first-segment check follows.
			if(delimiter.Length != 1 || fullPath == "" || !fullPath.StartsWith(node.Text)) {return null;}

			TreeNode subnode = node;
			// pos is advanced by GetNextSegment past each consumed segment and its delimiter.
			int pos=0,length=fullPath.Length;
			//最上层相同
			if(node.Text != TreeUtils.GetNextSegment(fullPath,delimiter,ref pos).Trim())
			{
				return null;
			}
			TreeNodeCollection subnodes = node.Nodes;
			// For "A|B|C" under root "A": the first segment "A" leaves pos 2, "B" leaves 4, and
			// "C" has no delimiter after it, so pos becomes 6 and the loop ends. A trailing "|"
			// ends the loop as well, because pos reaches the length.
			while(pos<length)
			{
				string nodetext = TreeUtils.GetNextSegment(fullPath,delimiter,ref pos).Trim();
				bool find = false;
				for(int i=0;i<subnodes.Count;i++)
				{
					// Both sides are trimmed, so spaces around a node's text or a segment do not
					// prevent a match.
					if(subnodes[i].Text.Trim() == nodetext.Trim())
					{
						subnode = subnodes[i];
						subnodes = subnode.Nodes;
						find = true;
						break;
					}
				}
				if(!find)
				{
					return null;
				}
			}
			return subnode;
		}

		/// <summary>
		/// 递归取得的叶子节点（New）
		/// </summary>
		/// <param name="node"></param>
		/// <param name="first"></param>
		/// <returns></returns>
		public static TreeNode GetLeafNode(TreeNode node,bool first)
		{
			if(node == null) {return null;}
			//叶子节点
			if(node.Nodes.Count == 0)
			{
				return node;
			}
			else
			{
				// With first true this follows the first child at each level, otherwise the last,
				// and returns the deepest node reached.
				return TreeUtils.GetLeafNode(node.Nodes[first?0:node.Nodes.Count-1],first);
			}
		}

		/// <summary>
		/// 取得当前节点路径
		/// </summary>
		/// <param name="tree"></param>
		/// <returns></returns>
		public static String GetSelectedNodePath(TreeView tree)
		{
			// A selected node that was removed from the tree (Mono keeps it as SelectedNode) is none.
			if(tree == null || tree.SelectedNode == null || tree.SelectedNode.TreeView == null){return("");}
			return(tree.SelectedNode.FullPath);
		}

		/// <summary>
		/// 根据当前节点取得Next节点
		/// </summary>
		/// <param name="node"></param>
		/// <param name="root"></param>
		/// <returns></returns>
		public static TreeNode GetNextNode(TreeNode node,TreeNode root)
		{
			if(node == null) {return null;}

			//当前节点有子节点
			if(node.Nodes.Count>0) 
			{
				return node.Nodes[0];
			}

			// Checking for root stops the walk from moving to a sibling of the subtree root, which
			// would leave the subtree.
			if(node != root && node.NextNode != null) 
			{
				return node.NextNode;
			}

            //向上寻找有NextNode的父节点
			while(node != root) 
			{
				// Climbs until an ancestor below root has a next sibling. For root R with children
				// A(A1) and B, A1 gives B and B gives null. With root null, the walk covers the
				// whole tree.
				node = node.Parent;
				if(node != root && node.NextNode != null)
				{
					return node.NextNode;
				}
			}
			return null;
		}

		/// <summary>
		/// 按分割符取得下一路径（New）
		/// </summary>
		/// <param name="path"></param>
		/// <param name="delimiter"></param>
		/// <param name="startpos"></param>
		/// <returns></returns>
		public static string GetNextSegment(string fullPath,string delimiter,ref int startpos)
		{
			// Once startpos is past the end, an empty segment is returned and startpos stays
			// unchanged.
			if(startpos>=fullPath.Length) 
			{
				return "";
			}
			int pos=fullPath.IndexOf(delimiter,startpos);
            if(pos == -1)
            {
				int oldpos = startpos;
                // The last segment moves startpos to length + 1, past the end, so callers looping
                // on startpos < length stop.
                startpos = fullPath.Length + 1;
                return fullPath.Substring(oldpos);
            }
            int segmentStart = startpos;
			startpos=pos+1;
			// Takes the text from the old start up to the delimiter; for "A|B" from 0, the
			// delimiter is at 1, startpos becomes 2 and "A" is returned.
			return fullPath.Substring(segmentStart,startpos-segmentStart-1);
		}

		/// <summary>
		/// 取得可见树的最后一个节点
		/// </summary>
		/// <param name="tree"></param>
		/// <returns></returns>
		public static TreeNode FindLastVisibleNode(TreeView tree)
		{
			TreeNode node = tree.TopNode;
			// An empty tree has no TopNode, so there is no visible node to return.
			if(node == null) {return null;}
			// Follows visible order from the top node while the next node is still within the
			// client area, so the result is the last node that can be seen without scrolling.
			while(node.NextVisibleNode!=null && node.NextVisibleNode.IsVisible) 
			{
				node = node.NextVisibleNode;
			}
			return node;
		}

		/// <summary>
		/// 检测parentnode 是不是childnode的父节点（New）
		/// </summary>
		/// <param name="childNode"></param>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		public static bool IsParent(TreeNode parentNode,TreeNode childNode)
		{
			if(parentNode ==  childNode) 
			{
				return true;
			}

			TreeNode subnode = childNode;
			bool found = false;
			// Walks up from the child's parent; it returns true only when parentNode is reached
			// among the ancestors.
			while(!found && subnode != null)
			{
				subnode = subnode.Parent;
				found = (subnode == parentNode);
			}
			return found;
		}

		/// <summary>
		/// 检测node1的顺序是不是在node2上面
		/// </summary>
		/// <param name="node1"></param>
		/// <param name="node2"></param>
		/// <returns></returns>
		public static bool IsUpperNode(TreeNode node1,TreeNode node2)
		{
			if(node1 == node2) 
			{
				return true;
			}

			// 同级的节点
			if( (node1.Parent == null && node2.Parent == null) || 
				(node1.Parent != null && node2.Parent != null && node1.Parent == node2.Parent))
			{
				// Siblings are ordered by Index, with the equal case already handled above.
				return node1.Index <= node2.Index;
			}

			// parent节点在上面
			if(TreeUtils.IsParent(node1,node2))
			{
				return true;
			}

			// node2的parent节点在上面
			if(TreeUtils.IsParent(node2,node1))
			{
				return false;
			}

			// 扩大到同级进行比较
			int node1Level = TreeUtils.TreeNodeLevel(node1);
			int node2Level = TreeUtils.TreeNodeLevel(node2);
			if(node1Level == node2Level)
			{
				// At equal levels with different parents, the order of the parents decides the
				// order of the nodes.
				return TreeUtils.IsUpperNode(node1.Parent,node2.Parent);
			}
			else if(node1Level > node2Level)
			{
				for(int i=0;i<Math.Abs(node1Level-node2Level);i++)
				{
					node1 = node1.Parent;
				}
			}
			else
			{
				for(int i=0;i<Math.Abs(node1Level-node2Level);i++)
				{
					node2 = node2.Parent;
				}
			}

			return TreeUtils.IsUpperNode(node1,node2);
		}

		/// <summary>
		/// 节点的级数
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static int TreeNodeLevel(TreeNode node)
		{
			// A top-level node has level 0, and each ancestor adds one.
			int level = 0;
			while(node.Parent != null)
			{
				node = node.Parent;
				level ++;
			}
			return level;
		}

		/// <summary>
		/// 递归取得所有叶子节点
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static IList GetAllLeafNodeTags(TreeView tree)
		{
			IList tags = new ArrayList();
			foreach(TreeNode node in tree.Nodes) 
			{
				GetLeafNodeTags(node,tags);
			}
			return tags;
		}

		/// <summary>
		/// 递归取得所有子节点的tag（New）
		/// </summary>
		/// <param name="node"></param>
		/// <param name="leafNodes"></param>
		public static void GetLeafNodeTags(TreeNode node,IList tags)
		{
			// Uses the same leaf rule as GetLeafNodes; a leaf without a Tag is skipped, so the
			// list may be shorter than the number of leaves.
			if (node.Nodes == null || node.Nodes.Count == 0 || node.IsExpanded == false)
			{
				//叶子节点
				if(node.Tag != null) 
				{
					tags.Add(node.Tag);
				}
				return;
			}

			foreach(TreeNode subnode in node.Nodes)
			{
				GetLeafNodeTags(subnode,tags);
			}
		}

		/// <summary>
		/// 根据tag展开树节点
		/// </summary>
		/// <param name="tree"></param>
		/// <param name="tags"></param>
		public static void ShowLeafNodesByTag(TreeView tree,IList tags)
		{
			if(tags == null)
			{
				return;
			}
			foreach (object tag  in tags)
			{
				// Tags that no longer match a node are skipped.
				TreeNode node = FindNodeByTag(tree,tag);
				if(node != null)
				{
					//从下向上展开节点
					ArrayList list = new ArrayList();
					TreeNode parent = node;
					while(parent.Parent != null)
					{
						list.Add(parent.Parent);
						parent = parent.Parent;
					}
					for (int i = (list.Count - 1)  ; i > -1; i--)
					{
						((TreeNode)list[i]).Expand();
					}
				}
			}
		}

		/// <summary>
		/// 按tag查找节点
		/// </summary>
		/// <param name="tree"></param>
		/// <param name="tag"></param>
		/// <returns></returns>
		public static TreeNode FindNodeByTag(TreeView tree,object tag)
		{
			if(tag == null) {return null;}

			TreeNode node = null;
			foreach(TreeNode nd in tree.Nodes) 
			{
				node = TreeUtils.FindNodeByTag(nd,tag);
				if(node != null) {break;}
			}
			return node;
		}

		/// <summary>
		/// 按tag查找节点（New）
		/// </summary>
		/// <param name="node"></param>
		/// <param name="tag"></param>
		/// <returns></returns>
		public static TreeNode FindNodeByTag(TreeNode node,object tag)
		{
			// == on object compares references, so a tag is only found if it is the same object
			// stored in the node; an equal but separate boxed value does not match.
			if(node.Tag == tag) 
			{
				return node;
			}

			TreeNode found = null;
			foreach(TreeNode subnode in node.Nodes)
			{
				if( (found = TreeUtils.FindNodeByTag(subnode,tag)) != null) 
				{
					break;
				}
			}
			return found;
		}
		
		/// <summary>
		/// 取得当前节点TAG
		/// </summary>
		/// <param name="tree"></param>
		/// <returns></returns>
		public static object GetSelectedNodeTag(TreeView tree)
		{
			// Unlike GetSelectedNodePath, this does not check whether the selected node is still
			// attached to a tree.
			if(tree == null || tree.SelectedNode == null){return null;}
			return tree.SelectedNode.Tag;
		}
	}
}
