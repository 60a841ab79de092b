/*
 * Builds the help page once in Start by appending sections to an AutoVerticalLayout in reading
 * order. A banner loaded from Resources comes first. Each topic then adds a header, body text and
 * usually a horizontal row of sprites, separated by fixed gaps. Text sections carry localization
 * ids from the "Help" sheet rather than text. CreateSections instantiates everything at the end.
 */
using UnityEngine;

public class HelpPopUp : PopUp 
{
	public AutoVerticalLayout autoLayout;

	/// <summary>
	/// Path under a Resources folder, loaded in Start. If nothing is found there, Resources.Load
	/// returns null and the banner section gets no prefab.
	/// </summary>
	[Path(PathAttribute.PresetPath.Resources)]
	public string bannerPrefabPath;

	/// <summary>
	/// Header and body text differ only in which of these two prefabs CreateText is given.
	/// </summary>
	public tk2dTextMesh helpHeaderTextMeshPrefab;
	public tk2dTextMesh helpBodyTextMeshPrefab;

	/// <summary>
	/// One sprite prefab is shared by every horizontal sprite row.
	/// </summary>
	public tk2dSprite helpSpritePrefab;
	public GameObject helpCrabEvolutionDetailsPrefab;

	/// <summary>
	/// Each array supplies the sprites for its topic's row in Start.
	/// </summary>
	public tk2dSpriteData[] helpCrabSpriteList;
	public tk2dSpriteData[] helpQueenSpriteList;
	public tk2dSpriteData[] helpQueenSkillSpriteList;
	public tk2dSpriteData[] helpAbilitiesSpriteList;
	public tk2dSpriteData[] helpMutationsSpriteList;
	public tk2dSpriteData[] helpShopSpriteList;
	public tk2dSpriteData[] helpGemsSpriteList;
	public tk2dSpriteData[] helpTournamentSpriteList;
	public tk2dSpriteData[] helpSkillTreeSpriteList;

	public GameObject helpNumbersBodyPrefab;

	/// <summary>
	/// SMALL_SPACE separates items within a topic and is used as row margins. BIG_SPACE comes
	/// before most topic headers.
	/// </summary>
	private const float SMALL_SPACE = 30f;
	private const float BIG_SPACE = 60f;
	
	/// <summary>
	/// Sections are only described here and are built by the final CreateSections call, so any new
	/// section must be appended before that call.
	/// </summary>
	protected override void Start() 
	{
		//Banner
		autoLayout.sections.Add(new GameObjectLayoutSection() 
		{
			gameObjectPrefab = Resources.Load(bannerPrefabPath) as GameObject,
			height = 496, 
			width = 948,
		});

		//Gameplay introduction
		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_introduction_body"));

		//Unit introduction header
		autoLayout.AppendSpace(BIG_SPACE);
		autoLayout.AppendSection(CreateHeaderText("help_crabs_header"));

		//Crab stats introduction header Body1
		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_crabs_body1"));

		autoLayout.AppendSpace(SMALL_SPACE);
		// Crab stats row: 70x70 cells drawn at 0.66 scale, 100 apart, with SMALL_SPACE margins
		// added to the space appended just before.
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 70,
			spriteHeight = 70,
			spacing = 100,
			scale = 0.66f,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpCrabSpriteList,
		});

		//Crab introduction header Body2
		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_crabs_body2"));

		autoLayout.AppendSpace(SMALL_SPACE);
		// Added straight to the sections list as a fixed 948x250 block, the same width as the
		// banner.
		autoLayout.sections.Add(new GameObjectLayoutSection() 
		{
			gameObjectPrefab = helpCrabEvolutionDetailsPrefab,
			height = 250, 
			width = 948,
		});

		//Queen introduction header
		autoLayout.AppendSpace(BIG_SPACE);
		autoLayout.AppendSection(CreateHeaderText("help_queens_header"));

		//Queen stats introduction header Body1
		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_queens_body1"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 70,
			spriteHeight = 70,
			spacing = 100,
			scale = 0.66f,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpQueenSpriteList,
		});

		//Queen introduction header Body2
		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_queens_body2"));

		autoLayout.AppendSpace(SMALL_SPACE);
		// Queen skill row: full-scale 138 px sprites, 30 apart, with each sprite moved by offsetX
		// -68 and offsetY 80.
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 138,
			spriteHeight = 138,
			spacing = SMALL_SPACE,
			scale = 1,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpQueenSkillSpriteList,
			offsetY = 80,
			offsetX = -68,
		});

		//Queen introduction header Body3
		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_queens_body3"));

		//Abilities header
		autoLayout.AppendSpace(BIG_SPACE);
		autoLayout.AppendSection(CreateHeaderText("help_abilities_header"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_abilities_body"));

		autoLayout.AppendSpace(SMALL_SPACE);
		// Abilities row: 155 px cells at 0.775 scale, 30 apart.
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 155,
			spriteHeight = 155,
			spacing = SMALL_SPACE,
			scale = 0.775f,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpAbilitiesSpriteList,
		});

		//Mutations header
		autoLayout.AppendSpace(BIG_SPACE);
		autoLayout.AppendSection(CreateHeaderText("help_mutations_header"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_mutations_body1"));

		autoLayout.AppendSpace(SMALL_SPACE);
		// Mutations row: full-scale 138 px sprites, 50 apart.
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 138,
			spriteHeight = 138,
			spacing = 50,
			scale = 1,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpMutationsSpriteList,
		});

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_mutations_body2"));

		//Shop header
		autoLayout.AppendSpace(BIG_SPACE);
		autoLayout.AppendSection(CreateHeaderText("help_shop_header"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_shop_body"));

		autoLayout.AppendSpace(SMALL_SPACE);
		// Shop row uses the same settings as the mutations row.
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 138,
			spriteHeight = 138,
			spacing = 50,
			scale = 1,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpShopSpriteList,
		});

		//Gems header
		autoLayout.AppendSpace(BIG_SPACE);
		autoLayout.AppendSection(CreateHeaderText("help_gems_header"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_gems_body"));

		autoLayout.AppendSpace(SMALL_SPACE);
		// Gems row uses SMALL_SPACE spacing instead of the 50 used by the shop and mutations rows.
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 138,
			spriteHeight = 138,
			spacing = SMALL_SPACE,
			scale = 1,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpGemsSpriteList,
		});

		//Tournament header
		autoLayout.AppendSpace(SMALL_SPACE);
		// This header follows a SMALL_SPACE gap, so the gap above it is 30 instead of the 60
		// before the other topic headers.
		autoLayout.AppendSection(CreateHeaderText("help_tournament_header"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_tournament_body1"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 138,
			spriteHeight = 138,
			spacing = 50,
			scale = 1,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpTournamentSpriteList,
		});

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_tournament_body2"));

		//Skill tree header
		autoLayout.AppendSpace(BIG_SPACE);
		autoLayout.AppendSection(CreateHeaderText("help_skilltree_header"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_skilltree_body1"));

		autoLayout.AppendSpace(SMALL_SPACE);
		// Skill tree row uses the same 138 px, 50-apart settings as the tournament row.
		autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection() 
		{
			spritePrefab = helpSpritePrefab,
			spriteWidth = 138,
			spriteHeight = 138,
			spacing = 50,
			scale = 1,
			marginTop = SMALL_SPACE,
			marginBottom = SMALL_SPACE,
			spriteDataList = helpSkillTreeSpriteList,
		});

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_skilltree_body2"));

		//Numbers meaning header
		autoLayout.AppendSpace(BIG_SPACE);
		autoLayout.AppendSection(CreateHeaderText("help_numbers_header"));

		autoLayout.AppendSpace(SMALL_SPACE);
		autoLayout.AppendSection(CreateBodyText("help_numbers_body"));

		// Trailing space so the last body text is not flush with the end of the layout.
		autoLayout.AppendSpace(SMALL_SPACE);

		// Builds every section appended above; sections added after this call are not part of this
		// build.
		autoLayout.CreateSections();
	}

	/// <summary>
	/// Header text section with the "Help" sheet and upper-left anchor by default.
	/// </summary>
	private AutoLayoutSection CreateHeaderText(string localizationId, string localizationSheetName = "Help", TextAnchor textAnchor = TextAnchor.UpperLeft)
	{
		return CreateText(helpHeaderTextMeshPrefab, localizationId, localizationSheetName, textAnchor);
	}

	private AutoLayoutSection CreateBodyText(string localizationId, string localizationSheetName = "Help", TextAnchor textAnchor = TextAnchor.UpperLeft)
	{
		return CreateText(helpBodyTextMeshPrefab, localizationId, localizationSheetName, textAnchor);
	}

	/// <summary>
	/// Returns only a section description holding the prefab and localization id. No text mesh
	/// exists until the layout builds the section.
	/// </summary>
	private AutoLayoutSection CreateText(tk2dTextMesh textMeshPrefab, string localizationId, string localizationSheetName = "Help", TextAnchor textAnchor = TextAnchor.UpperLeft)
	{
		return new tk2dTextMeshLayoutSection() 
		{
			textMeshPrefab = textMeshPrefab,
			textAnchor = textAnchor,
			isLocalizedText = true,
			localizationId = localizationId,
			localizationSheetName = localizationSheetName,
		};
	}
}
