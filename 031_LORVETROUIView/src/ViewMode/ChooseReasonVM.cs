/*
 * Lets the user pick a rejection reason for a prescription from a two-level tree read from an XML
 * config file and publishes the chosen text. Init loads the tree once, numbers every node through
 * InitIndex and resets the selection. OnSelect records one chosen node per level in LevelNodes,
 * shows the children of a level-1 choice, and enables submit only when a leaf is chosen. OnSubmit
 * joins the level-1 and level-2 reasons, sends the result through the default Messenger and calls
 * Init again. LevelNodes must exist before Init runs, because Init clears it.
 */
using LORVETRO.UI.View.Mode.SerializableData;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using SyreTia.Utility;
using SyreTia.Log;

namespace LORVETRO.UI.View.ViewMode
{
	public class ChooseReasonVM : ViewModelBase
	{
		#region 属性 绑定

		private bool canSubmit;
		/// <summary>
		/// 是否可以提交
		/// </summary>
		public bool CanSubmit
		{
			get { return canSubmit; }
			set
			{
				canSubmit = value;
				RaisePropertyChanged(() => CanSubmit);
			}
		}

		private PrescriptionNoPassConfig noPassReasons;
		/// <summary>
		/// 可选原因列表
		/// </summary>
		public PrescriptionNoPassConfig NoPassReasons
		{
			get { return noPassReasons; }
			set
			{
				noPassReasons = value;
				RaisePropertyChanged(() => NoPassReasons);
			}
		}

		/// <summary>
		/// Holds the current choice for each tree level, keyed by the node's Level, so there is at
		/// most one chosen node per level.
		/// </summary>
		private Dictionary<int, PrescriptionNoPassNode> levelNodes;
		public Dictionary<int, PrescriptionNoPassNode> LevelNodes
		{
			get { return levelNodes; }
			set
			{
				levelNodes = value;
				RaisePropertyChanged(() => LevelNodes);
			}
		}

		private ObservableCollection<PrescriptionNoPassNode> secondLevelReasons;

		public ObservableCollection<PrescriptionNoPassNode> SecondLevelReasons
		{
			get { return secondLevelReasons; }
			set
			{
				secondLevelReasons = value;
				RaisePropertyChanged(() => SecondLevelReasons);
			}
		}



		#endregion

		#region 命令
		public RelayCommand LoadCommand { get; private set; }
		public RelayCommand<PrescriptionNoPassNode> SelectCommand { get; private set; }
		public RelayCommand SubmitCommand { get; private set; }


		#endregion
		public ChooseReasonVM()
		{

			try
			{
				// Created before Init, because Init calls LevelNodes.Clear().
				LevelNodes = new Dictionary<int, PrescriptionNoPassNode>();

				LoadCommand = new RelayCommand(Load);
				SelectCommand = new RelayCommand<PrescriptionNoPassNode>(OnSelect);
				SubmitCommand = new RelayCommand(OnSubmit);
				// Any exception from the commands or Init is only logged, so the view model can be
				// left with no reasons loaded.
				Init();

			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog("ChooseReasonVM ChooseReasonVM()", ex);
			}
		}

		/// <summary>
		/// 为节点赋顺序序号和层级
		/// </summary>
		/// <param name="items"></param>
		public void InitIndex(IEnumerable<PrescriptionNoPassNode> items, int level)
		{
			try
			{
				// Numbering restarts at 1 for each sibling list, and children get level + 1. For
				// example, top-level nodes get Level 1 and Index 1..n, and their children get
				// Level 2 with their own 1..m.
				if (items != null && items.Count() > 0)
				{
					var index = 0;
					foreach (var item in items)
					{
						index++;
						item.Index = index;
						item.Level = level;
						InitIndex(item?.PrescriptionNoPassNodes, level + 1);
					}
				}
			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog("ChooseReasonVM InitIndex()", ex);
			}
		}

		public void Load()
		{
			Init();
		}
		public void Init()
		{
			// The XML is read only while no reasons are loaded, so later calls from Load or
			// OnSubmit keep the tree already in memory and only reset the selection.
			if (NoPassReasons == null || NoPassReasons.PrescriptionNoPassNodes == null || noPassReasons.PrescriptionNoPassNodes.Count <= 0)
			{
				var path = AppDirectory.GetBaseDir(true);
				StringBuilder path1 = new StringBuilder(path, 200);
				// The relative config path is appended to the base directory; 200 is only the
				// builder's initial capacity.
				path1.Append(@"Config\Data\PrescriptionNoPassReasons.xml");
				path = path1.ToString();
				NoPassReasons = SyreTia.Utility.XmlConvert.DeserializeFromXml<PrescriptionNoPassConfig>(path);
				InitIndex(NoPassReasons?.PrescriptionNoPassNodes, 1);
			}
			// Clears the selection state, leaving the loaded tree in place.
			LevelNodes.Clear();
			SecondLevelReasons = null;
			CanSubmit = false;
		}


		public void OnSelect(PrescriptionNoPassNode node)
		{
			if (node != null)
			{
				// Choosing another node at a level already chosen replaces the earlier choice.
				if (!LevelNodes.ContainsKey(node.Level))
				{
					LevelNodes.Add(node.Level, node);
				}
				else
				{
					LevelNodes[node.Level] = node;
				}
				// A node with children is not a final reason, so submit stays disabled until a
				// leaf is chosen. Only a level-1 parent fills the second-level list.
				if (node.PrescriptionNoPassNodes != null && node.PrescriptionNoPassNodes.Count > 0)
				{
					if (node.Level == 1)
					{
						SecondLevelReasons = new ObservableCollection<PrescriptionNoPassNode>(node.PrescriptionNoPassNodes);
					}
					CanSubmit = false;
				}
				else
				{
					// A level-1 leaf drops any earlier level-2 choice, so it cannot be added to
					// the submitted text.
					if (node.Level == 1)
					{
						SecondLevelReasons = null;
						LevelNodes.Remove(2);
					}
					CanSubmit = true;
				}

			}
		}

		public void OnSubmit()
		{
			try
			{
				var node = new PrescriptionNoPassNode();
				// Only levels 1 and 2 go into the text. For example, level 1 "A" and level 2 "B"
				// give "A (B)", and level 1 "A" alone gives "A".
				if (LevelNodes.ContainsKey(1) && LevelNodes[1] != null)
				{
					node.Reason = LevelNodes[1].Reason;
					if (LevelNodes.ContainsKey(2) && LevelNodes[2] != null)
					{
						node.Reason += " (" + LevelNodes[2].Reason + ")";
					}
					// Listeners get a new node that carries only the combined Reason, sent under
					// the "ChooseNoPassReasonSuccess" token. Init then resets the selection for
					// the next use.
					Messenger.Default.Send(node, "ChooseNoPassReasonSuccess");
					Init();
				}
				else
				{
					PelveNo.Instance.WriteLog("ChooseReasonVM OnSubmit (LevelNodes.ContainsKey(1) && LevelNodes[1] != null)==false");
				}
			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog("ChooseReasonVM OnSubmit", ex);
			}
		}

	}
}
