/*
 * Holds the game's static content: hard-coded flavour text, level and cost curves, a table from
 * quest id strings to UnlockId values, and dictionaries filled from comma-separated text assets
 * loaded from the Data folder of Unity Resources. The single shared object is created on first
 * access to Instance, but its data exists only after Init runs. Init builds the fixed tables,
 * reads the bag layouts, parses each file in _paths in order, then runs cross-checks that correct
 * fixture and world unlocks and adds loan, contest and ending events to the calendar list. Getters
 * look entries up by id or pick at random with UnityEngine.Random, and several consult
 * PlayerGlobals for unlocks, game mode and the current world.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Lookup tables and random-pick helpers used by the rest of the game. Most getters hand back the
/// stored collections themselves, so anything a caller adds or removes changes what every other
/// caller sees.
/// </summary>
public class DataGlobals
{
	#region Variables
	/// <summary>
	/// Maps each UnityTag value to the tag name used in the scene. Filled in _Initialize with four
	/// entries; GetUnityTagString returns null for any other tag.
	/// </summary>
	protected Dictionary<Constants.UnityTag, string> _tagDictionary;
	/// <summary>
	/// Links quest id strings in Data/quests and elsewhere to their UnlockId values. _AddQuestData
	/// drops any quest row whose id has no entry here, and GetUnlockIdEnum and GetQuestIdFromMap
	/// translate ids through it.
	/// </summary>
	protected Dictionary<string, Constants.UnlockId> _mappedQuests;

	/// <summary>
	/// Gameplay hints returned one at a time, at random, by GetRandomTipString.
	/// </summary>
	List<string> _listTips = new List<string>
	{
	   "Clicking a passerby before they go past your shop increases the chance of them buying an item",
	   "You can upgrade your tables and shelves to add various effects to your store under the 'Fixture' menu",
	   "Certain classes have a preference for certain items, but there is still a chance of them buying something random",
	   "If your table is too dirty it might turn off potential customers looking at items to buy",
	   "Click on planted seedlings to water them. If you forget there is a chance they will wilt",
	   "Gold Skills give bonuses on Increased Sell Cost of Items",
	   "Charm Skills give bonuses on Chance of Special Character Occurences"
	};

	/// <summary>
	/// Lines for a passerby weighing whether to enter the shop; GetRandomDecidingString picks one
	/// uniformly.
	/// </summary>
	List<string> _listDeciding = new List<string>
	{
		"Oh, a shop?",
		"Ooh, a store!",
		"Do I need anything today...",
		"I wonder if I should go in",
		"Should I check it out?",
		"Let me take a peek first",
		"Maybe it's time for an upgrade",
		"To buy or not to buy...",
		"Do they have a good deal?",
		"What to do..",
		"A wild shop appears!",
		"Where's my list..",
		"Did I forget to buy something",
		"Didn't I want something?",
		"More new items??",
		"There might be some neat stuff",
		"Just a tiny look..",
		"I'm JUST gonna check..."
	};

	/// <summary>
	/// Lines for a customer who walks away without buying; picked by GetRandomDecideNoString.
	/// </summary>
	List<string> _listDecideNo = new List<string>
	{
		"Nah...",
		"Meh.",
		"I'll price check online first",
		"Doesn't look like my style",
		"I have different tastes",
		"They don't have what I want",
		"There's nothing that suits me",
		"Hmph, I don't like anything here",
		"I'll come back later",
		"I don't have enough money",
		"I should fight more monsters first",
		"Maybe later",
		"Walking away now",
		"Temptation be gone!",
		"Ugh that decision was hard!",		
		"I needed to skip that one",
		"I'll put it on my Christmas list",
		"I think I'll wait till my birthday",
		"Maybe someone will buy it for me",
		"Kinda want, but not that much",
		"I want it but I don't need it",
		"I should save for something better",
		"I know I'll regret not buying it",
		"I'll just tell myself I don't want it",
		"I think I'll wait for a slick deal",
		"I'll get it when it's in the bargain bin",
		"I should check if there's a used one",
		"After the next dungeon run",
		"I forgot my wallet"
	};

	/// <summary>
	/// Lines for a customer who has just bought something; picked by GetRandomDecideYesString.
	/// </summary>
	List<string> _listDecideYes = new List<string>
	{
		"Ooh, a shiny new toy",
		"Whew, I had enough money",
		"I hope this was worth it",
		"Glad they had what I wanted",
		"Oops, I bought it",
		"This is perfect for me",
		"Just what I needed",
		"There goes my dungeon money",
		"Totally worth",
		"Worth it",
		"This will be my present to myself",
		"I guess it's rice and salt tonight",
		"It'll be just this once!",
		"Last thing this month, I promise",
		"Buyer's Remorse..",
		"Should I have done a price check?",
		"This was a good investment, right?",
		"The others will be so jealous",
		"I guess it's time to grind again",
		"Why is spending so easy?",
		"It's for my mom okay!",
		"Did the price go up just then?",
		"Why do I feel tricked",
		"What an awesome buy!",
		"I bought it just in time",
		"This will make the perfect gift",
		"Maybe I can beat that dungeon now!",
		"Why do things cost money..",
		"Now to find someone to buy my old one",	
		"Who needs food anyway?",
		"Man, upgrades happen too quickly",
		"Yasss I got it!",
		"Can't wait to use it!",
		"It looks so good on me!",
		"Woot all mine!",
		"GG, wallet. GG",
		"Bought!",
		"Excellent..",
		"Let the grinding commence",
		"No rest for the wicked"
	};

	/// <summary>
	/// Reactions to being clicked. Index 0 has a fixed role: GetRandomPokeString(false) returns it,
	/// while the random pick starts at index 1, so the first entry never comes from the random
	/// path.
	/// </summary>
	List<string> _listPoke = new List<string>
	{
		"Did someone poke me?",
		"I'm feeling kinda spendy...",
		"I have a sudden urge to buy",
		"The temptation is real",
		"Must.. resist.. sale",
		"I feel like spending for some reason",
		"Hmmm...thinking about buying now",
		"I am compelled to purchase",
		"Why do I feel like impulse buying?",
		"Nooo! Sales are my weakness!",		
		"My shopping addiction has surfaced",
		"It's a shopkeeper mind trick!",
		"Must.. spend.. money",
		"Take my money!",
		"Take mah monies!",
		"Impulse shopping FTW!",
		"Did someone say SALE?!",
		"The desire to buy has increased",
		"Well..if you say it's a good deal.."
	};

	/// <summary>
	/// Lines for a customer who finds no stock at all; picked by GetRandomNoStockString.
	/// </summary>
	List<string> _listNoStock = new List<string>
	{
		"Ehh there's nothing here.",
		"Oh, the store is empty",
		"I guess they sold out",
		"Empty tables here",
		"I wonder when they'll restock",
		"Oops, there's nothing to buy",
		"Someone needs to dungeon more",
		"There's nothing to purchase here",
		"Maybe next time since they're out",
		"Where's all the stuff?",
		"Noooo I got here too late!",
		"Aww they ran out of stuff",
		"I guess I'll come back next time"
	};

	/// <summary>
	/// Lines for a customer who lost the item they wanted to someone else; picked by
	/// GetRandomOutOfStockString.
	/// </summary>
	List<string> _listOutOfStock = new List<string>
	{
		"I guess they're out of stock",
		"I snooze, I lose",
		"They got the last one..",
		"Waited too long..",		
		"Should've decided",
		"They were too fast!",		
		"Aww, I wanted that one",
		"At least I get to save my money",
		"Onoes they're out!",
		"Boo I took too long",
		"That's what I get for dilly-dallying",
		"That other guy's fast!",
		"Darnit, I was too slow",
		"Oh well, maybe I'll get a better one"
	};

	/// <summary>
	/// Idle thoughts picked uniformly by GetRandomHeroThoughtString. Some lines appear twice, so
	/// each of them is drawn twice as often as a line that appears once. Adding a copy of an entry
	/// is therefore the way to weight it.
	/// </summary>
	List<string> _listHeroThoughts = new List<string>
	{
		"I wonder what to have for dinner",
		"I wonder what to have for dinner",
		"They claimed this was prime location",
		"Every birthday brings you closer to death",
		"I really like pie",
		"I wonder what time travel is like",
		"This outfit is kinda itchy",
		"Some people sure like to walk slow",
		"Where is sword I use from?",
		"Is crumpled paper abstract origami?",
		"A thing is either a potato, or not",
		"Do sleepwalkers follow their dreams?",
		"Are there any good movies showing",
		"Did I turn off my stove..",
		"I hope I switched the DVR on",
		"Did I lock my car..",
		"Did I lock my house..",
		"Where did I put my keys..",
		"Haters gonna hate hate hate",
		"I wonder what time period we're in",
		"Why do we bake cookies but cook bacon?",
		"Is carrot juice also orange juice?",
		"Do I look okay today?",
		"This music is nice",
		"What is the meaning of life?",
		"Pie is probably the meaning of life",
		"Pie is like the best thing ever",
		"I dream of retirement",
		"Student loans are poopie",
		"Zzz...",
		"I should buy a lottery ticket",
		"How many ice cream flavors exist",
		"Chewy vs Crispy cookies: Go.",
		"If you fall I will catch you I'll be waiting",
		"I should've brought my handheld game",
		"I wish I had a book",
		"That person looks rich",
		"Did he just smell my merchandise",
		"Plz buy something you guise",
		"Plz buy something you guise"
	};

	/// <summary>
	/// Remarks picked by GetRandomPollsterThoughtString.
	/// </summary>
	List<string> _listPollsterThoughts = new List<string>
	{
		"Interesting..",
		"Oh, you picked that one..",
		"I never would have guessed..",
		"Sou da ne...",
		"Hmm..",
		"Noted!",
		"Got it!",
		"Thanks for your time",
		"Roger that!",
		"Interdasting",
		"Great!",
		"Awesome",
		"Ooh good choice",
		"OIC"
	};

	/// <summary>
	/// Replies picked by GetRandomHeroResponseString.
	/// </summary>
	List<string> _listHeroResponses = new List<string>
	{
		"Woot!",
		"Thanks!",
		"You're the best!",
		"Awesome!",
		"Yay!",
		":D :D :D",
		"Pleasure!",
		"Thanks for your time!",
		"Come back soon!",
		"Come again!",
		"Thank youuu~",
		"Nice!",
		"Glad to be of service!",
		"See you again!",
		"See ya later!"
	};

	/// <summary>
	/// Bulk-bin deciding lines, picked by GetRandomSodDecideString; the *Sod* lists mirror the
	/// deciding, yes and no lists above.
	/// </summary>
	List<string> _poorSodsDecide = new List<string>
	{
		"Heck yeah bulk binz!",
		"Ooh, buyable stuff!",
		"OMG affordable goods!",
		"Whoa they have bulk bins!",
		"A bargain bin!",
		"I think I wanna buy something!",
		"Is there really something for me?",
		"Okay gonna check the bargains out!",
		"No shame in bargain hunring!",
		"Yay a bargain bin!"
	};

	/// <summary>
	/// Bulk-bin purchase lines, picked by GetRandomSodYesString.
	/// </summary>
	List<string> _poorSodsYesBuy = new List<string>
	{
		"Ooh I feel like an adventurer now",
		"One step closer to Warriorhood!",
		"Yass, goodbye to my NPC life!",
		"Woohoo, bulk bin finds!",
		"This was in the bulk bin, for realz?",
		"Scoooore!",
		"I love me some bargains",
		"Best deal ever",
		"Clearance items are the best",
		"Sure, it's no iSword 7..",
		"This will do",
		"Finally something I can afford",
		"I wish it came with the package",
		"I wonder if they do refunds",
		"I wonder if they'll buy it back",
		"Cheap buys for this guy!",
		"Well..if you said it's a good deal..",
		"Was that truly a good deal?",
		"Was that worth it?",
		"NO SHAME IN DISCOUNTS",
		"I am not above the bulk bin",
		"And I still have enough for bread!"
	};

	/// <summary>
	/// Bulk-bin walk-away lines, picked by GetRandomSodNoString.
	/// </summary>
	List<string> _poorSodsNoBuy = new List<string>
	{
		"Still too expensive",
		"That's a discounted price?!",
		"I guess today's not my lucky day",
		"That's what's considered cheap now?!",
		"Seriously? That's not a deal!",
		"Ugh, nothing here for me",
		"Those deals were sad",
		"I won't have enough for dinner",
		"Walking away now..",
		"Maybe it will go even lower",
		"I want Dark-Friday level deals",
		"I'll come back tomorrow",
		"Still too poor for that",
		"I forgot my wallet"
	};
	
	/// <summary>
	/// Review lines keyed by level 1 to 5. GetRandomReviewString uses key 1 for any level not
	/// present, so level 1 must stay in the table. Repeated lines within a level, such as the
	/// doubled "First!", raise their odds.
	/// </summary>
	Dictionary<int, List<string>> _listReviews = new Dictionary<int, List<string>>
	{
	    { 1, new List<string> { "The owner always looks bored", "I couldn't find what I wanted", "Support your local shop!", "New neighborhood shop!", "Overpriced!", "First!", "Store doesn't deliver!", "Kinda bare", "Small space", "Um..it's okay..", "Not sure how I feel yet", "Hope it does well!", "I picked up a good weapon", "Owner sometimes mumbles", "Doesn't get too crowded", "Decent location", "First!" } },
	    { 2, new List<string> { "The owner always looks bored", "Great stuff here!", "Overpriced!", "I got a good deal here", "Un-and-coming shop!", "Support your local shop!", "Quaint neighborhood store", "Convenient for emergency gear", "I couldn't find anything I wanted", "Not too shabby", "Store doesn't deliver!", "No parking here", "Opens late-ish", "Easy to find", "Owner never moved", "Close to my dungeon", "I couldn't find what I wanted", "Store doesn't deliver!", "Kinda bare", "Small space", "Um..it's okay..", "Not sure how I feel yet", "Hope it does well!", "I picked up a good weapon", "Owner sometimes mumbles", "Doesn't get too crowded", "Decent location" } },
	    { 3, new List<string> { "The owner always looks bored", "Great stuff here!", "Overpriced!", "I got a good deal here", "Pretty good shop", "Support your local shop!", "Quaint neighborhood store", "Convenient for emergency gear", "I couldn't find anything I wanted", "Not too shabby", "Store doesn't deliver!", "Hard to find parking", "Opens late-ish", "Easy to find", "Owner never moved", "Close to my dungeon", "I couldn't find what I wanted", "Store doesn't deliver!", "Cute decor", "Nice sized store", "Um..it's okay..", "I like this shop", "Seems like it's doing well!", "I picked up good armor here", "Starting to get a bit crowded", "Good location", "Pricy but quality", "Competitive prices!" } },
		{ 4, new List<string> { "Great stuff here!", "Overpriced!", "I got a good deal here", "Pretty good shop", "Support your local shop!", "Quaint neighborhood store", "Convenient for emergency gear", "I couldn't find anything I wanted", "Not too shabby", "Store doesn't deliver!", "Hard to find parking", "Opens late-ish", "Easy to find", "Close to my dungeon", "Cute decor", "Store is pretty big", "I love this store", "Seems like it's doing well!", "I picked up good armor here", "Starting to get a crowded", "Go early for the good stuff", "Good location", "Pricy but quality", "Competitive prices!", "Really expensive", "They have everything!" } },
		{ 5, new List<string> { "This store is awesome", "Great stuff here!", "Overpriced!", "I got a good deal here", "Great neighborhood shop", "Convenient and well-stocked!", "I couldn't find anything I wanted", "Parking is impossible", "Opens late", "Easy to find", "Close to my dungeon", "Cute decor", "Cool looking shop", "Great space!", "Store is pretty big", "I love this store", "This is where my wallet dies", "This store is always crowded", "I picked up great armor here", "I picked up an awesome weapon", "Go early for the good stuff", "Great location", "Pricy but great quality", "Competitive prices!", "Really expensive", "You can find rare stuff here!", "Their merch is great!", "They have everything!" } }
	};

	/// <summary>
	/// Two-line exchanges, opening line then reply. GetAwkwardBanter uses a random number in
	/// 0..Count-1 directly as the key, so keys must stay consecutive from 0. A gap or a key at
	/// Count or above would throw KeyNotFoundException.
	/// </summary>
	Dictionary<int, List<string>> _listBanterino = new Dictionary<int, List<string>>
	{
	    { 0, new List<string> { "Uh..I like your outfit", "Thanks?" } },
	    { 1, new List<string> { "The weather's nice today", "I guess" } },
	    { 2, new List<string> { "This is a park", "Yeah" } },
	    { 3, new List<string> { "I like pie", "Hmm.." } },
	    { 4, new List<string> { "Um..how goes it?", "what do you mean.." } },
	    { 5, new List<string> { "This isn't awkward at all", "Hm" } },
	    { 6, new List<string> { "That was fun", "Sure" } },
	    { 7, new List<string> { "So how do you like this town", "It's okay" } },
	    { 8, new List<string> { "Can I tell you a joke?", "No, it's ok" } },
		{ 9, new List<string> { "Hey there! ^_^", "Who are you again?" } },
		{ 10, new List<string> { "Hi Friend! :D", "What's your name again?" } },
		{ 11, new List<string> { "Please come by my shop", "I already do" } },
		{ 12, new List<string> { "..and THEN she said that! HAHA!", "I don't get it" } }
	};

	/// <summary>
	/// Same layout and the same consecutive-key rule as _listBanterino; read by
	/// GetNonAwkwardBanter.
	/// </summary>
	Dictionary<int, List<string>> _listBanterinoNonAwk = new Dictionary<int, List<string>>
	{
	    { 0, new List<string> { "I love your outfit", "Thanks!" } },
	    { 1, new List<string> { "The weather's nice today", "I think so too!" } },
	    { 2, new List<string> { "Do you like pie?", "I love pie!" } },
	    { 3, new List<string> { "This place is great", "It totally is!" } },
	    { 4, new List<string> { "Let's do our best today", "Yoshhh!" } },
	    { 5, new List<string> { "What's your favorite dungeon?", "Not the dusty one" } },
	    { 6, new List<string> { "Any plans for the week?", "Gotta beat a miniboss" } },
	    { 7, new List<string> { "How do you like this town?", "I think it's great" } },
	    { 8, new List<string> { "Why are critters here so loaded?", "I know right?!" } },
	    { 9, new List<string> { "I swear a tumbleweed smiled at me", "That's so creepy!" } },
	    { 10, new List<string> { "*Gossip gossip gossip*", "OMG!" } },
	    { 11, new List<string> { "It's such a small world", "Literally" } }
	};

	/// <summary>
	/// Ids from which GetRandomClickableId picks uniformly.
	/// </summary>
	List<string> _listClickableIds = new List<string>
	{
	    "Pet_Bird",
	    "Pet_Bird2",
	    "Pet_Bird3",
		"Tumbleweed"
	};

	/// <summary>
	/// Event keys from which GetRandomEventKeyId picks uniformly; the list order has no effect on
	/// the pick.
	/// </summary>
	List<string> _listEventKeys = new List<string>
	{
	    "armor_bard",
	    "armor_fighter",
	    "armor_ninja",
	    "armor_noble",
        "artifact",
	    "book",
	    "bow",
	    "buff",
	    "consumable",
	    "craft",
	    "dagger",
	    "headgear_archer",
	    "headgear_cleric",
	    "headgear_mage",
	    "headgear_warrior",
	    "ingredient",
        "instrument",
        "jewelry",
        "seed",
        "shoes",
	    "shoes_archer",
	    "shoes_mage",
	    "shoes_warrior",
	    "staff",
	    "sword",
	    "tool",
	    "torso_archer",
	    "torso_mage",
	    "torso_warrior",
	    "weapon_fighter",
	    "weapon_ninja",
	    "weapon_noble",
        "dungeon_buff_atk",
        "dungeon_buff_def",
        "treasure_buff_equip",
        "dungeon_buff_charm",
        "gift_season",
        "customer_influx",
        "merchant_sale",
        "bird_season",
        "dungeon_discount",
        "dungeon_free",
        "planting_instant",
        "longer_days",
        "shorter_days"
    };

	#region Circulum Vitae

	/// <summary>
	/// Training cost per level index, 30 entries. GetTrainingCost clamps any larger index to the
	/// last entry (50000) and halves entries of 1000 or more in Easy mode.
	/// </summary>
	List<int> _expTrainingCost = new List<int>
	{
		100,
		200,
		350,
		500,
		500,
		1000,
		1000,
		2000,
		2000,
		3000,
		3000,
		4000,
		4000,
		4000,
		4000,
		5000,
		5000,
		5000,
		5000,
		10000,
		10000,
		10000,
		10000,
		20000,
		20000,
		30000,
		30000,
		40000,
		40000,
		50000,
	};

	/// <summary>
	/// Cumulative experience per level, 35 entries. GetExperienceCurveAtLevel(n) reads index n-1,
	/// so level 1 gives 1 and level 35 gives 3852; levels outside 1..35 give 0.
	/// </summary>
	List<int> _expCurve = new List<int>
	{ // Accumulation of the level quadratic curve
		1, // 0 -> 1 
		4, // 1 -> 2 
		11, // 2 -> 3 
		23, // 3 -> 4
		40, // 4 -> 5
		62, // 5 -> 6 
		88, // 6 -> 7 
		119, // 7 -> 8 
		155, // 8 -> 9 
		196, // 9 -> 10 
		242, // 10 -> 11 
		292, // 11 -> 12 
		347, // 12 -> 13
		407, // 13 -> 14
		472, // 14 -> 15 
		542, // 15 -> 16 
		616, // 16 -> 17 
		695, // 17 -> 18 
		779, // 18 -> 19 
		868, // 19 -> 20 
		984, // 20 -> 21 
		1105, // 21 -> 22 
		1232, // 22 -> 23 
		1364, // 23 -> 24
		1502, // 24 -> 25 
		1645, // 25 -> 26 
		1794, // 26 -> 27 
		1948, // 27 -> 28 
		2108, // 28 -> 29 
		2273, // 29 -> 30 
		2444, // 30 -> 31 
		2780, // 31 -> 32 
		3127, // 32 -> 33 
		3484, // 33 -> 34
		3852, // 34 -> 35
	};

	/// <summary>
	/// Loan payment per step, 16 entries summing to 100000. _DoLoanEvents turns each entry into a
	/// calendar payment event, GetStudentLoan adds them up, and GetDisplayWeekLoan indexes the list
	/// by week.
	/// </summary>
	List<int> _loanCurve = new List<int>
	{
				100,
				250,
				500,
				750,
				1250,
				2000,
				2900,
				3900,
				5100,
				6500,
				8100,
				9600,
				11400,
				13500,
				16150,
				18000
	};

	/// <summary>
	/// Calendar events. Filled by _DoLoanEvents and _DoContestEvents at the end of _LoadData and by
	/// AddToListOfEvents; nothing in this class clears it.
	/// </summary>
	List<EventStruct> _listEvents = new List<EventStruct>();

	/// <summary>
	/// Text shown for each badge type. GetBadgeDescription falls back to the Adventurer text for a
	/// type with no entry.
	/// </summary>
	Dictionary<Constants.Badge, string> _badgeDescription = new Dictionary<Constants.Badge, string> {
		{Constants.Badge.Adventurer, "It seems you had a penchant for dungeoning -- and were really good at it!"},
		{Constants.Badge.Celebrity, "You've become quite famous, you were very well-liked with many friends!"},
		{Constants.Badge.Glitterati, "You've made it up there, you have the money and connections, nothing can stop you!"},
		{Constants.Badge.Globetrotter, "Despite being very profitable, you were a remarkable dungeon aficionado!"},
		{Constants.Badge.Legend, "There are no words to describe your awesomeness.\nYou've done it all. You cannot be reached. You've beaten CHALLENGE MODE"},
		{Constants.Badge.Tycoon, "You've amassed a great fortune - a sign of a true entrepreneur!"},
		{Constants.Badge.Virtuoso, "You spent a good amount of time participating in contests - and doing very well!"},
		{Constants.Badge.Wanderlust, "Looks like you've explored many a land and kept many a friend, how enviable!"},
	};

	#endregion //Circulum Vitae

	/// <summary>
	/// Set only after every data file and every post-load check succeeds; a failed load leaves it
	/// false.
	/// </summary>
	bool _isLoaded;
	/// <summary>
	/// Data files parsed in this order. Placeholder substitution looks names up in _dictCharacters,
	/// so a {id} placeholder resolves only in files listed after Data/characters; in earlier files
	/// it throws and aborts the load. The cross-checks run after the whole list, so fixtures may
	/// name skills that load later.
	/// </summary>
	List<string> _paths = new List<string>()
	{
		"Data/fixtures",
		"Data/equipment",
		"Data/characters",
		"Data/animators",
		"Data/enemies",
		"Data/pets",
		"Data/quests",
		"Data/recipes",
		"Data/decorations",
		"Data/products",
		"Data/skills",
		"Data/conversations",
		"Data/rewards",
		"Data/dungeons",
		"Data/worlds",
		"Data/consumepower",
		"Data/badges",
		"Data/polls",
		"Data/missions"
	};

	/// <summary>
	/// The data dictionaries below are keyed by column 0 of each data row, except _dictQuests,
	/// which is keyed by the mapped UnlockId.
	/// </summary>
	Dictionary<string, FixtureData> _dictFixtures;
	Dictionary<string, EquipmentData> _dictEquipment;
	Dictionary<string, CharacterData> _dictCharacters;
	Dictionary<string, EnemyData> _dictEnemies;
	Dictionary<string, PetData> _dictPets;
	Dictionary<string, AnimatorData> _dictAnimators;
	Dictionary<Constants.UnlockId, UnlockData> _dictQuests;
	Dictionary<string, BaseItemData> _dictIngredients;
	Dictionary<string, RecipeData> _dictRecipes;
	/// <summary>
	/// Column 2 of every recipe row, used by IsCraftedItem. Duplicates are allowed here because
	/// Contains ignores them.
	/// </summary>
	List<string> _listEquipRecipes;
	/// <summary>
	/// Decoration ids whose row has column 8 equal to "boutique" and an "outfit" type column;
	/// GetRandomBoutiqueId draws from it.
	/// </summary>
	List<string> _listBoutiqueDecorations;
	/// <summary>
	/// Equipment ids with secondary_category "buff" or "seed"; GetRandomRestaurantId draws from it.
	/// </summary>
	List<string> _listRestaurantEquipment;
	Dictionary<string, ProductData> _dictProducts;
	Dictionary<string, DecorationData> _dictDecorations;
	/// <summary>
	/// Maps an outfit decoration's sprite name back to its id for FindOutfitIdBySprite; a second
	/// outfit with the same sprite makes Add throw and aborts the load.
	/// </summary>
	Dictionary<string, string> _dictOutfitSpriteToId;
	Dictionary<string, ConversationData> _dictConversations;
	Dictionary<string, RewardData> _dictRewards;
	/// <summary>
	/// Reward ids grouped by the character limit in column 6 of the rewards file; negative limits
	/// are not grouped.
	/// </summary>
	Dictionary<int, List<string>> _dictRewardByLevel;
	Dictionary<string, DungeonData> _dictDungeons;
	Dictionary<string, WorldData> _dictWorlds;
	Dictionary<string, BaseItemData> _dictCostumes;
	Dictionary<string, SkillData> _dictSkills;
	Dictionary<string, ConsumePower> _dictConsumePower;
	Dictionary<string, BagData> _dictBags;
	Dictionary<string, BadgeData> _dictBadges;
	Dictionary<string, PollData> _dictPolls;
	Dictionary<string, MissionData> _dictMissions;
	/// <summary>
	/// Non-affinity mission ids grouped by column 2 of the mission row.
	/// </summary>
	Dictionary<string, List<string>> _dictMissionsByChar;
	/// <summary>
	/// Mission ids whose column 1 is "affinity"; these are left out of _dictMissionsByChar.
	/// </summary>
	List<string> _listAffinityMissions;
	Dictionary<Constants.ParticleEffect, string> _dictParticleEffects;
	/// <summary>
	/// Affinity quests per hero class, in the order their rows appear in Data/quests;
	/// FindAffinityQuestId and GetAffinityData return the first match in this order.
	/// </summary>
	Dictionary<Constants.HeroClass, List<AffinityData>> _dictAffinityQuests;  
	/// <summary>
	/// Equipment ids grouped by the category column s7 passed to _AddEquipmentData.
	/// </summary>
	Dictionary<string, List<string>> _dictCategorizedEquip;
	/// <summary>
	/// Skill ids grouped by their first data column.
	/// </summary>
	Dictionary<string, List<string>> _dictCategorizedSkills;
	/// <summary>
	/// Distinct positive thresholds taken from sell and buy quest ids, kept in ascending order by
	/// _AddQuestData.
	/// </summary>
	List<int> _soldValuesToCheck;

	#endregion //Variables

	#region Singleton
	/// <summary>
	/// Backing field for Instance. _DoFixtureSkillCheck, _DoQuestRewardCheck and other methods read
	/// it directly, so they expect the object they run on to be this shared one.
	/// </summary>
	static DataGlobals instance;
	/// <summary>
	/// Pool of character ids that GetRandomCharacterId draws from and removes from; filled by
	/// ForceAddToKeyList and rebuilt from the unlocked classes when it runs low.
	/// </summary>
	List<string> _keyList;

	/// <summary>
	/// Creates only the quest dictionary; _Initialize replaces it and builds every other table.
	/// </summary>
	public DataGlobals()
	{
		_dictQuests = new Dictionary<Constants.UnlockId, UnlockData>();
	}

    /// <summary>
    /// Creates the object on first use without loading anything; Init has to be called before the
    /// data getters work.
    /// </summary>
    public static DataGlobals Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DataGlobals();
            }
            return instance;
        }
    }
    #endregion //Singleton
    #region DataInitialization
    /// <summary>
    /// Entry point for loading; runs the whole _Initialize sequence each time it is called.
    /// </summary>
    public void Init()
	{
		_Initialize();
	}

	/// <summary>
	/// Builds the fixed tables, gives every data collection a fresh empty instance, then loads bags
	/// and data files. The order matters: _mappedQuests must exist before _LoadData, because
	/// _AddQuestData and the loan and contest steps run inside it.
	/// </summary>
	private void _Initialize()
	{
		_tagDictionary = new Dictionary<Constants.UnityTag, string>();
		_tagDictionary.Add(Constants.UnityTag.Grid, "Grid");
		_tagDictionary.Add(Constants.UnityTag.Character, "Character");
		_tagDictionary.Add(Constants.UnityTag.Accent, "Accent");
		_tagDictionary.Add(Constants.UnityTag.Fixture, "Fixture");

		// Manually map data values to their relevant UnlockIds
		_mappedQuests = new Dictionary<string, Constants.UnlockId>();

		#region QuestIds
		// Every key here must be unique, because Dictionary.Add throws on a duplicate and that
		// would abort _Initialize before any data is loaded.
		_mappedQuests.Add("Blocked", Constants.UnlockId.Blocked);

		// Keys in the form sell_total_N are also split by _AddQuestData, which records N in
		// _soldValuesToCheck when the quest row is loaded.
		_mappedQuests.Add("sell_total_1", Constants.UnlockId.Sell_1_Item);
		_mappedQuests.Add("sell_total_5", Constants.UnlockId.Sell_5_Items);
		_mappedQuests.Add("sell_total_10", Constants.UnlockId.Sell_10_Items);
		_mappedQuests.Add("sell_total_15", Constants.UnlockId.Sell_15_Items);
        _mappedQuests.Add("sell_total_20", Constants.UnlockId.Sell_20_Items);
        _mappedQuests.Add("sell_total_25", Constants.UnlockId.Sell_25_Items);
        _mappedQuests.Add("sell_total_30", Constants.UnlockId.Sell_30_Items);
        _mappedQuests.Add("sell_total_35", Constants.UnlockId.Sell_35_Items);
        _mappedQuests.Add("sell_total_40", Constants.UnlockId.Sell_40_Items);
        _mappedQuests.Add("sell_total_45", Constants.UnlockId.Sell_45_Items);
        _mappedQuests.Add("sell_total_50", Constants.UnlockId.Sell_50_Items);
        _mappedQuests.Add("sell_total_55", Constants.UnlockId.Sell_55_Items);
        _mappedQuests.Add("sell_total_60", Constants.UnlockId.Sell_60_Items);
        _mappedQuests.Add("sell_total_65", Constants.UnlockId.Sell_65_Items);
        _mappedQuests.Add("sell_total_70", Constants.UnlockId.Sell_70_Items);
        _mappedQuests.Add("sell_total_75", Constants.UnlockId.Sell_75_Items);
        _mappedQuests.Add("sell_total_80", Constants.UnlockId.Sell_80_Items);
        _mappedQuests.Add("sell_total_85", Constants.UnlockId.Sell_85_Items);
        _mappedQuests.Add("sell_total_90", Constants.UnlockId.Sell_90_Items);
        _mappedQuests.Add("sell_total_95", Constants.UnlockId.Sell_95_Items);

        _mappedQuests.Add("sell_total_100", Constants.UnlockId.Sell_100_Items);
        _mappedQuests.Add("sell_total_110", Constants.UnlockId.Sell_110_Items);
        _mappedQuests.Add("sell_total_125", Constants.UnlockId.Sell_125_Items);
        _mappedQuests.Add("sell_total_150", Constants.UnlockId.Sell_150_Items);
        _mappedQuests.Add("sell_total_175", Constants.UnlockId.Sell_175_Items);
        _mappedQuests.Add("sell_total_200", Constants.UnlockId.Sell_200_Items);
        _mappedQuests.Add("sell_total_225", Constants.UnlockId.Sell_225_Items);
        _mappedQuests.Add("sell_total_250", Constants.UnlockId.Sell_250_Items);
        _mappedQuests.Add("sell_total_275", Constants.UnlockId.Sell_275_Items);
        _mappedQuests.Add("sell_total_300", Constants.UnlockId.Sell_300_Items);
        _mappedQuests.Add("sell_total_325", Constants.UnlockId.Sell_325_Items);
        _mappedQuests.Add("sell_total_350", Constants.UnlockId.Sell_350_Items);
        _mappedQuests.Add("sell_total_375", Constants.UnlockId.Sell_375_Items);
        _mappedQuests.Add("sell_total_400", Constants.UnlockId.Sell_400_Items);
        _mappedQuests.Add("sell_total_425", Constants.UnlockId.Sell_425_Items);
        _mappedQuests.Add("sell_total_450", Constants.UnlockId.Sell_450_Items);
        _mappedQuests.Add("sell_total_475", Constants.UnlockId.Sell_475_Items);

        _mappedQuests.Add("sell_total_500", Constants.UnlockId.Sell_500_Items);
        _mappedQuests.Add("sell_total_525", Constants.UnlockId.Sell_525_Items);
        _mappedQuests.Add("sell_total_550", Constants.UnlockId.Sell_550_Items);
        _mappedQuests.Add("sell_total_575", Constants.UnlockId.Sell_575_Items);
        _mappedQuests.Add("sell_total_600", Constants.UnlockId.Sell_600_Items);
        _mappedQuests.Add("sell_total_625", Constants.UnlockId.Sell_625_Items);
        _mappedQuests.Add("sell_total_650", Constants.UnlockId.Sell_650_Items);
        _mappedQuests.Add("sell_total_675", Constants.UnlockId.Sell_675_Items);
        _mappedQuests.Add("sell_total_700", Constants.UnlockId.Sell_700_Items);
        _mappedQuests.Add("sell_total_725", Constants.UnlockId.Sell_725_Items);
        _mappedQuests.Add("sell_total_750", Constants.UnlockId.Sell_750_Items);
        _mappedQuests.Add("sell_total_775", Constants.UnlockId.Sell_775_Items);
        _mappedQuests.Add("sell_total_800", Constants.UnlockId.Sell_800_Items);
        _mappedQuests.Add("sell_total_825", Constants.UnlockId.Sell_825_Items);
        _mappedQuests.Add("sell_total_850", Constants.UnlockId.Sell_850_Items);
        _mappedQuests.Add("sell_total_875", Constants.UnlockId.Sell_875_Items);
        _mappedQuests.Add("sell_total_900", Constants.UnlockId.Sell_900_Items);
        _mappedQuests.Add("sell_total_925", Constants.UnlockId.Sell_925_Items);
        _mappedQuests.Add("sell_total_950", Constants.UnlockId.Sell_950_Items);
        _mappedQuests.Add("sell_total_975", Constants.UnlockId.Sell_975_Items);

        _mappedQuests.Add("sell_total_1000", Constants.UnlockId.Sell_1000_Items);
        _mappedQuests.Add("sell_total_1100", Constants.UnlockId.Sell_1100_Items);
        _mappedQuests.Add("sell_total_1200", Constants.UnlockId.Sell_1200_Items);
        _mappedQuests.Add("sell_total_1300", Constants.UnlockId.Sell_1300_Items);
        _mappedQuests.Add("sell_total_1400", Constants.UnlockId.Sell_1400_Items);
        _mappedQuests.Add("sell_total_1500", Constants.UnlockId.Sell_1500_Items);
        _mappedQuests.Add("sell_total_1600", Constants.UnlockId.Sell_1600_Items);
        _mappedQuests.Add("sell_total_1700", Constants.UnlockId.Sell_1700_Items);
        _mappedQuests.Add("sell_total_1800", Constants.UnlockId.Sell_1800_Items);
        _mappedQuests.Add("sell_total_1900", Constants.UnlockId.Sell_1900_Items);
        _mappedQuests.Add("sell_total_2000", Constants.UnlockId.Sell_2000_Items);
        _mappedQuests.Add("sell_total_2100", Constants.UnlockId.Sell_2100_Items);
        _mappedQuests.Add("sell_total_2200", Constants.UnlockId.Sell_2200_Items);
        _mappedQuests.Add("sell_total_2300", Constants.UnlockId.Sell_2300_Items);
        _mappedQuests.Add("sell_total_2400", Constants.UnlockId.Sell_2400_Items);
        _mappedQuests.Add("sell_total_2500", Constants.UnlockId.Sell_2500_Items);
        _mappedQuests.Add("sell_total_2600", Constants.UnlockId.Sell_2600_Items);
        _mappedQuests.Add("sell_total_2700", Constants.UnlockId.Sell_2700_Items);
        _mappedQuests.Add("sell_total_2800", Constants.UnlockId.Sell_2800_Items);
        _mappedQuests.Add("sell_total_2900", Constants.UnlockId.Sell_2900_Items);
        _mappedQuests.Add("sell_total_3000", Constants.UnlockId.Sell_3000_Items);
        _mappedQuests.Add("sell_total_3100", Constants.UnlockId.Sell_3100_Items);
        _mappedQuests.Add("sell_total_3200", Constants.UnlockId.Sell_3200_Items);
        _mappedQuests.Add("sell_total_3300", Constants.UnlockId.Sell_3300_Items);
        _mappedQuests.Add("sell_total_3400", Constants.UnlockId.Sell_3400_Items);
        _mappedQuests.Add("sell_total_3500", Constants.UnlockId.Sell_3500_Items);
        _mappedQuests.Add("sell_total_3600", Constants.UnlockId.Sell_3600_Items);
        _mappedQuests.Add("sell_total_3700", Constants.UnlockId.Sell_3700_Items);
        _mappedQuests.Add("sell_total_3800", Constants.UnlockId.Sell_3800_Items);
        _mappedQuests.Add("sell_total_3900", Constants.UnlockId.Sell_3900_Items);
        _mappedQuests.Add("sell_total_4000", Constants.UnlockId.Sell_4000_Items);
        _mappedQuests.Add("sell_total_4100", Constants.UnlockId.Sell_4100_Items);
        _mappedQuests.Add("sell_total_4200", Constants.UnlockId.Sell_4200_Items);
        _mappedQuests.Add("sell_total_4300", Constants.UnlockId.Sell_4300_Items);
        _mappedQuests.Add("sell_total_4400", Constants.UnlockId.Sell_4400_Items);
        _mappedQuests.Add("sell_total_4500", Constants.UnlockId.Sell_4500_Items);
        _mappedQuests.Add("sell_total_4600", Constants.UnlockId.Sell_4600_Items);
        _mappedQuests.Add("sell_total_4700", Constants.UnlockId.Sell_4700_Items);
        _mappedQuests.Add("sell_total_4800", Constants.UnlockId.Sell_4800_Items);
        _mappedQuests.Add("sell_total_4900", Constants.UnlockId.Sell_4900_Items);

        _mappedQuests.Add("sell_total_5000", Constants.UnlockId.Sell_5000_Items);
        _mappedQuests.Add("sell_total_5100", Constants.UnlockId.Sell_5100_Items);
        _mappedQuests.Add("sell_total_5200", Constants.UnlockId.Sell_5200_Items);
        _mappedQuests.Add("sell_total_5300", Constants.UnlockId.Sell_5300_Items);
        _mappedQuests.Add("sell_total_5400", Constants.UnlockId.Sell_5400_Items);
        _mappedQuests.Add("sell_total_5500", Constants.UnlockId.Sell_5500_Items);
        _mappedQuests.Add("sell_total_5600", Constants.UnlockId.Sell_5600_Items);
        _mappedQuests.Add("sell_total_5700", Constants.UnlockId.Sell_5700_Items);
        _mappedQuests.Add("sell_total_5800", Constants.UnlockId.Sell_5800_Items);
        _mappedQuests.Add("sell_total_5900", Constants.UnlockId.Sell_5900_Items);
        _mappedQuests.Add("sell_total_6000", Constants.UnlockId.Sell_6000_Items);
        _mappedQuests.Add("sell_total_6100", Constants.UnlockId.Sell_6100_Items);
        _mappedQuests.Add("sell_total_6200", Constants.UnlockId.Sell_6200_Items);
        _mappedQuests.Add("sell_total_6300", Constants.UnlockId.Sell_6300_Items);
        _mappedQuests.Add("sell_total_6400", Constants.UnlockId.Sell_6400_Items);
        _mappedQuests.Add("sell_total_6500", Constants.UnlockId.Sell_6500_Items);
        _mappedQuests.Add("sell_total_6600", Constants.UnlockId.Sell_6600_Items);
        _mappedQuests.Add("sell_total_6700", Constants.UnlockId.Sell_6700_Items);
        _mappedQuests.Add("sell_total_6800", Constants.UnlockId.Sell_6800_Items);
        _mappedQuests.Add("sell_total_6900", Constants.UnlockId.Sell_6900_Items);
        _mappedQuests.Add("sell_total_7000", Constants.UnlockId.Sell_7000_Items);
        _mappedQuests.Add("sell_total_7100", Constants.UnlockId.Sell_7100_Items);
        _mappedQuests.Add("sell_total_7200", Constants.UnlockId.Sell_7200_Items);
        _mappedQuests.Add("sell_total_7300", Constants.UnlockId.Sell_7300_Items);
        _mappedQuests.Add("sell_total_7400", Constants.UnlockId.Sell_7400_Items);
        _mappedQuests.Add("sell_total_7500", Constants.UnlockId.Sell_7500_Items);
        _mappedQuests.Add("sell_total_7600", Constants.UnlockId.Sell_7600_Items);
        _mappedQuests.Add("sell_total_7700", Constants.UnlockId.Sell_7700_Items);
        _mappedQuests.Add("sell_total_7800", Constants.UnlockId.Sell_7800_Items);
        _mappedQuests.Add("sell_total_7900", Constants.UnlockId.Sell_7900_Items);
        _mappedQuests.Add("sell_total_8000", Constants.UnlockId.Sell_8000_Items);
        _mappedQuests.Add("sell_total_8100", Constants.UnlockId.Sell_8100_Items);
        _mappedQuests.Add("sell_total_8200", Constants.UnlockId.Sell_8200_Items);
        _mappedQuests.Add("sell_total_8300", Constants.UnlockId.Sell_8300_Items);
        _mappedQuests.Add("sell_total_8400", Constants.UnlockId.Sell_8400_Items);
        _mappedQuests.Add("sell_total_8500", Constants.UnlockId.Sell_8500_Items);
        _mappedQuests.Add("sell_total_8600", Constants.UnlockId.Sell_8600_Items);
        _mappedQuests.Add("sell_total_8700", Constants.UnlockId.Sell_8700_Items);
        _mappedQuests.Add("sell_total_8800", Constants.UnlockId.Sell_8800_Items);
        _mappedQuests.Add("sell_total_8900", Constants.UnlockId.Sell_8900_Items);
        _mappedQuests.Add("sell_total_9000", Constants.UnlockId.Sell_9000_Items);
        _mappedQuests.Add("sell_total_9100", Constants.UnlockId.Sell_9100_Items);
        _mappedQuests.Add("sell_total_9200", Constants.UnlockId.Sell_9200_Items);
        _mappedQuests.Add("sell_total_9300", Constants.UnlockId.Sell_9300_Items);
        _mappedQuests.Add("sell_total_9400", Constants.UnlockId.Sell_9400_Items);
        _mappedQuests.Add("sell_total_9500", Constants.UnlockId.Sell_9500_Items);
        _mappedQuests.Add("sell_total_9600", Constants.UnlockId.Sell_9600_Items);
        _mappedQuests.Add("sell_total_9700", Constants.UnlockId.Sell_9700_Items);
        _mappedQuests.Add("sell_total_9800", Constants.UnlockId.Sell_9800_Items);
        _mappedQuests.Add("sell_total_9900", Constants.UnlockId.Sell_9900_Items);
        _mappedQuests.Add("sell_total_10000", Constants.UnlockId.Sell_10000_Items);

        // Category sell quests in the form sell_<kind>_N; their N values go into the same
        // threshold list as the totals.
        _mappedQuests.Add("sell_weapon_5", Constants.UnlockId.Sell_5_Weapons);
		_mappedQuests.Add("sell_armor_5", Constants.UnlockId.Sell_5_Armor);
		_mappedQuests.Add("sell_other_5", Constants.UnlockId.Sell_5_Other);

		_mappedQuests.Add("sell_weapon_10", Constants.UnlockId.Sell_10_Weapons);
		_mappedQuests.Add("sell_armor_10", Constants.UnlockId.Sell_10_Armor);
		_mappedQuests.Add("sell_other_10", Constants.UnlockId.Sell_10_Other);

		_mappedQuests.Add("sell_weapon_25", Constants.UnlockId.Sell_25_Weapons);
		_mappedQuests.Add("sell_armor_25", Constants.UnlockId.Sell_25_Armor);
		_mappedQuests.Add("sell_other_25", Constants.UnlockId.Sell_25_Other);

		_mappedQuests.Add("sell_weapon_50", Constants.UnlockId.Sell_50_Weapons);
		_mappedQuests.Add("sell_armor_50", Constants.UnlockId.Sell_50_Armor);
		_mappedQuests.Add("sell_other_50", Constants.UnlockId.Sell_50_Other);

		// buy_shelf_N and buy_decoration_N also feed _soldValuesToCheck, so thresholds from buying
		// and selling end up mixed in one sorted list.
		_mappedQuests.Add("buy_shelf_5", Constants.UnlockId.Buy_5_Shelves);
		_mappedQuests.Add("buy_decoration_5", Constants.UnlockId.Buy_5_Decorations);

		_mappedQuests.Add("buy_shelf_10", Constants.UnlockId.Buy_10_Shelves);
		_mappedQuests.Add("buy_decoration_10", Constants.UnlockId.Buy_10_Decorations);

		_mappedQuests.Add("buy_shelf_25", Constants.UnlockId.Buy_25_Shelves);
		_mappedQuests.Add("buy_decoration_25", Constants.UnlockId.Buy_25_Decorations);

		_mappedQuests.Add("buy_shelf_50", Constants.UnlockId.Buy_50_Shelves);
		_mappedQuests.Add("buy_decoration_50", Constants.UnlockId.Buy_50_Decorations);

		// Plain unlock flags. Their ids do not match the three-part patterns _AddQuestData parses,
		// so they only get a dictionary entry.
		_mappedQuests.Add("unlock_blacksmith", Constants.UnlockId.Unlock_Blacksmith);
		_mappedQuests.Add("unlock_merchant", Constants.UnlockId.Unlock_Merchant);
		_mappedQuests.Add("unlock_noble_m", Constants.UnlockId.Unlock_Noble_M);
		_mappedQuests.Add("unlock_noble_f", Constants.UnlockId.Unlock_Noble_F);
		_mappedQuests.Add("unlock_pollster", Constants.UnlockId.Unlock_Pollster);
		_mappedQuests.Add("unlock_pollster_minions", Constants.UnlockId.Unlock_Pollster_Minions);
		_mappedQuests.Add("unlock_crier", Constants.UnlockId.Unlock_Crier);
		_mappedQuests.Add("unlock_actor", Constants.UnlockId.Unlock_Actor);
		_mappedQuests.Add("unlock_actress", Constants.UnlockId.Unlock_Actress);
		_mappedQuests.Add("unlock_king", Constants.UnlockId.Unlock_King);
		_mappedQuests.Add("unlock_queen", Constants.UnlockId.Unlock_Queen);

		_mappedQuests.Add("unlock_cave", Constants.UnlockId.unlock_cave);
		_mappedQuests.Add("unlock_cave_dungeon", Constants.UnlockId.unlock_cave_dungeon);
		
		_mappedQuests.Add("unlock_crystal_info", Constants.UnlockId.unlock_crystal_info);

		_mappedQuests.Add("unlock_crystal_1", Constants.UnlockId.unlock_crystal_1);
		_mappedQuests.Add("obtain_crystal_1", Constants.UnlockId.obtain_crystal_1);
		_mappedQuests.Add("unlock_crystal_2", Constants.UnlockId.unlock_crystal_2);
		_mappedQuests.Add("obtain_crystal_2", Constants.UnlockId.obtain_crystal_2);
		_mappedQuests.Add("unlock_crystal_3", Constants.UnlockId.unlock_crystal_3);
		_mappedQuests.Add("obtain_crystal_3", Constants.UnlockId.obtain_crystal_3);
		_mappedQuests.Add("unlock_crystal_4", Constants.UnlockId.unlock_crystal_4);
		_mappedQuests.Add("obtain_crystal_4", Constants.UnlockId.obtain_crystal_4);

		_mappedQuests.Add("finish_kings_quest", Constants.UnlockId.finish_kings_quest);
		_mappedQuests.Add("unlock_spaceship_info", Constants.UnlockId.unlock_spaceship_info);
		_mappedQuests.Add("affinity_crystal_info", Constants.UnlockId.affinity_crystal_info);

		_mappedQuests.Add("finish_queens_quest", Constants.UnlockId.finish_queens_quest);
		_mappedQuests.Add("saw_credits", Constants.UnlockId.saw_credits);
		_mappedQuests.Add("unlock_restaurant", Constants.UnlockId.unlock_restaurant);
		_mappedQuests.Add("unlock_boutique", Constants.UnlockId.unlock_boutique);
		_mappedQuests.Add("unlock_stable", Constants.UnlockId.unlock_stable);

		_mappedQuests.Add("open_restaurant", Constants.UnlockId.open_restaurant);
		_mappedQuests.Add("open_boutique", Constants.UnlockId.open_boutique);
		_mappedQuests.Add("open_stable", Constants.UnlockId.open_stable);
		_mappedQuests.Add("unlock_boutique_items_2", Constants.UnlockId.unlock_boutique_items_2);
		_mappedQuests.Add("unlock_boutique_items_3", Constants.UnlockId.unlock_boutique_items_3);
		_mappedQuests.Add("unlock_boutique_items_4", Constants.UnlockId.unlock_boutique_items_4);

		_mappedQuests.Add("pixel_isle_dungeon00", Constants.UnlockId.pixel_isle_dungeon00);
		_mappedQuests.Add("pixel_isle_dungeon01", Constants.UnlockId.pixel_isle_dungeon01);
		_mappedQuests.Add("pixel_isle_dungeon02", Constants.UnlockId.pixel_isle_dungeon02);
		_mappedQuests.Add("pixel_isle_dungeon03", Constants.UnlockId.pixel_isle_dungeon03);

		// Ids in the form class_affinity_N split into exactly three parts. _AddQuestData turns the
		// first part into a HeroClass and N into the threshold, and uses the parity of N for the
		// gender value. For example, warrior_affinity_15 is odd and gets gender 0, while
		// warrior_affinity_20 is even and gets gender 1.
		_mappedQuests.Add("warrior_affinity_5", Constants.UnlockId.Warrior_Affinity_5);
		_mappedQuests.Add("warrior_affinity_10", Constants.UnlockId.Warrior_Affinity_10);
		_mappedQuests.Add("warrior_affinity_15", Constants.UnlockId.Warrior_Affinity_15);
		_mappedQuests.Add("warrior_affinity_20", Constants.UnlockId.Warrior_Affinity_20);
		_mappedQuests.Add("warrior_affinity_25", Constants.UnlockId.Warrior_Affinity_25);
		_mappedQuests.Add("warrior_affinity_30", Constants.UnlockId.Warrior_Affinity_30);
		_mappedQuests.Add("warrior_affinity_35", Constants.UnlockId.Warrior_Affinity_35);
		_mappedQuests.Add("warrior_affinity_40", Constants.UnlockId.Warrior_Affinity_40);
		_mappedQuests.Add("warrior_affinity_45", Constants.UnlockId.Warrior_Affinity_45);
		_mappedQuests.Add("warrior_affinity_50", Constants.UnlockId.Warrior_Affinity_50);
		_mappedQuests.Add("warrior_affinity_55", Constants.UnlockId.Warrior_Affinity_55);
		_mappedQuests.Add("warrior_affinity_60", Constants.UnlockId.Warrior_Affinity_60);
		_mappedQuests.Add("warrior_affinity_65", Constants.UnlockId.Warrior_Affinity_65);
		_mappedQuests.Add("warrior_affinity_70", Constants.UnlockId.Warrior_Affinity_70);
		_mappedQuests.Add("warrior_affinity_75", Constants.UnlockId.Warrior_Affinity_75);
		_mappedQuests.Add("warrior_affinity_80", Constants.UnlockId.Warrior_Affinity_80);
		_mappedQuests.Add("warrior_affinity_85", Constants.UnlockId.Warrior_Affinity_85);
		_mappedQuests.Add("warrior_affinity_90", Constants.UnlockId.Warrior_Affinity_90);
		_mappedQuests.Add("warrior_affinity_95", Constants.UnlockId.Warrior_Affinity_95);
		_mappedQuests.Add("warrior_affinity_100", Constants.UnlockId.Warrior_Affinity_100);

		_mappedQuests.Add("mage_affinity_5", Constants.UnlockId.Mage_Affinity_5);
		_mappedQuests.Add("mage_affinity_10", Constants.UnlockId.Mage_Affinity_10);
		_mappedQuests.Add("mage_affinity_15", Constants.UnlockId.Mage_Affinity_15);
		_mappedQuests.Add("mage_affinity_20", Constants.UnlockId.Mage_Affinity_20);
		_mappedQuests.Add("mage_affinity_25", Constants.UnlockId.Mage_Affinity_25);
		_mappedQuests.Add("mage_affinity_30", Constants.UnlockId.Mage_Affinity_30);
		_mappedQuests.Add("mage_affinity_35", Constants.UnlockId.Mage_Affinity_35);
		_mappedQuests.Add("mage_affinity_40", Constants.UnlockId.Mage_Affinity_40);
		_mappedQuests.Add("mage_affinity_45", Constants.UnlockId.Mage_Affinity_45);
		_mappedQuests.Add("mage_affinity_50", Constants.UnlockId.Mage_Affinity_50);
		_mappedQuests.Add("mage_affinity_55", Constants.UnlockId.Mage_Affinity_55);
		_mappedQuests.Add("mage_affinity_60", Constants.UnlockId.Mage_Affinity_60);
		_mappedQuests.Add("mage_affinity_65", Constants.UnlockId.Mage_Affinity_65);
		_mappedQuests.Add("mage_affinity_70", Constants.UnlockId.Mage_Affinity_70);
		_mappedQuests.Add("mage_affinity_75", Constants.UnlockId.Mage_Affinity_75);
		_mappedQuests.Add("mage_affinity_80", Constants.UnlockId.Mage_Affinity_80);
		_mappedQuests.Add("mage_affinity_85", Constants.UnlockId.Mage_Affinity_85);
		_mappedQuests.Add("mage_affinity_90", Constants.UnlockId.Mage_Affinity_90);
		_mappedQuests.Add("mage_affinity_95", Constants.UnlockId.Mage_Affinity_95);
		_mappedQuests.Add("mage_affinity_100", Constants.UnlockId.Mage_Affinity_100);

		// The blacksmith thresholds include odd steps 3, 5, 7 and 9 next to 10. By the parity rule
		// they get gender values 0, 0, 0, 0 and then 1 for 10.
		_mappedQuests.Add("blacksmith_affinity_3", Constants.UnlockId.Blacksmith_Affinity_3);
		_mappedQuests.Add("blacksmith_affinity_5", Constants.UnlockId.Blacksmith_Affinity_5);
		_mappedQuests.Add("blacksmith_affinity_7", Constants.UnlockId.Blacksmith_Affinity_7);
		_mappedQuests.Add("blacksmith_affinity_9", Constants.UnlockId.Blacksmith_Affinity_9);
		_mappedQuests.Add("blacksmith_affinity_10", Constants.UnlockId.Blacksmith_Affinity_10);
		_mappedQuests.Add("blacksmith_affinity_15", Constants.UnlockId.Blacksmith_Affinity_15);
		_mappedQuests.Add("blacksmith_affinity_20", Constants.UnlockId.Blacksmith_Affinity_20);
		_mappedQuests.Add("blacksmith_affinity_25", Constants.UnlockId.Blacksmith_Affinity_25);
		_mappedQuests.Add("blacksmith_affinity_30", Constants.UnlockId.Blacksmith_Affinity_30);
		_mappedQuests.Add("blacksmith_affinity_35", Constants.UnlockId.Blacksmith_Affinity_35);
		_mappedQuests.Add("blacksmith_affinity_40", Constants.UnlockId.Blacksmith_Affinity_40);
		_mappedQuests.Add("blacksmith_affinity_45", Constants.UnlockId.Blacksmith_Affinity_45);
		_mappedQuests.Add("blacksmith_affinity_50", Constants.UnlockId.Blacksmith_Affinity_50);
		_mappedQuests.Add("blacksmith_affinity_55", Constants.UnlockId.Blacksmith_Affinity_55);
		_mappedQuests.Add("blacksmith_affinity_60", Constants.UnlockId.Blacksmith_Affinity_60);
		_mappedQuests.Add("blacksmith_affinity_65", Constants.UnlockId.Blacksmith_Affinity_65);
		_mappedQuests.Add("blacksmith_affinity_70", Constants.UnlockId.Blacksmith_Affinity_70);
		_mappedQuests.Add("blacksmith_affinity_75", Constants.UnlockId.Blacksmith_Affinity_75);
		_mappedQuests.Add("blacksmith_affinity_80", Constants.UnlockId.Blacksmith_Affinity_80);
		_mappedQuests.Add("blacksmith_affinity_85", Constants.UnlockId.Blacksmith_Affinity_85);
		_mappedQuests.Add("blacksmith_affinity_90", Constants.UnlockId.Blacksmith_Affinity_90);
		_mappedQuests.Add("blacksmith_affinity_95", Constants.UnlockId.Blacksmith_Affinity_95);
		_mappedQuests.Add("blacksmith_affinity_100", Constants.UnlockId.Blacksmith_Affinity_100);

		// Merchant thresholds 2, 4, 6 and 8 are even, so they all get gender value 1, while 5 gets
		// 0.
		_mappedQuests.Add("merchant_affinity_2", Constants.UnlockId.Merchant_Affinity_2);
		_mappedQuests.Add("merchant_affinity_4", Constants.UnlockId.Merchant_Affinity_4);		
		_mappedQuests.Add("merchant_affinity_5", Constants.UnlockId.Merchant_Affinity_5);
		_mappedQuests.Add("merchant_affinity_6", Constants.UnlockId.Merchant_Affinity_6);
		_mappedQuests.Add("merchant_affinity_8", Constants.UnlockId.Merchant_Affinity_8);
		_mappedQuests.Add("merchant_affinity_10", Constants.UnlockId.Merchant_Affinity_10);
		_mappedQuests.Add("merchant_affinity_15", Constants.UnlockId.Merchant_Affinity_15);
		_mappedQuests.Add("merchant_affinity_20", Constants.UnlockId.Merchant_Affinity_20);
		_mappedQuests.Add("merchant_affinity_25", Constants.UnlockId.Merchant_Affinity_25);
		_mappedQuests.Add("merchant_affinity_30", Constants.UnlockId.Merchant_Affinity_30);
		_mappedQuests.Add("merchant_affinity_35", Constants.UnlockId.Merchant_Affinity_35);
		_mappedQuests.Add("merchant_affinity_40", Constants.UnlockId.Merchant_Affinity_40);
		_mappedQuests.Add("merchant_affinity_45", Constants.UnlockId.Merchant_Affinity_45);
		_mappedQuests.Add("merchant_affinity_50", Constants.UnlockId.Merchant_Affinity_50);
		_mappedQuests.Add("merchant_affinity_55", Constants.UnlockId.Merchant_Affinity_55);
		_mappedQuests.Add("merchant_affinity_60", Constants.UnlockId.Merchant_Affinity_60);
		_mappedQuests.Add("merchant_affinity_65", Constants.UnlockId.Merchant_Affinity_65);
		_mappedQuests.Add("merchant_affinity_70", Constants.UnlockId.Merchant_Affinity_70);
		_mappedQuests.Add("merchant_affinity_75", Constants.UnlockId.Merchant_Affinity_75);
		_mappedQuests.Add("merchant_affinity_80", Constants.UnlockId.Merchant_Affinity_80);
		_mappedQuests.Add("merchant_affinity_85", Constants.UnlockId.Merchant_Affinity_85);
		_mappedQuests.Add("merchant_affinity_90", Constants.UnlockId.Merchant_Affinity_90);
		_mappedQuests.Add("merchant_affinity_95", Constants.UnlockId.Merchant_Affinity_95);
		_mappedQuests.Add("merchant_affinity_100", Constants.UnlockId.Merchant_Affinity_100);

		_mappedQuests.Add("archer_affinity_5", Constants.UnlockId.Archer_Affinity_5);
		_mappedQuests.Add("archer_affinity_10", Constants.UnlockId.Archer_Affinity_10);
		_mappedQuests.Add("archer_affinity_15", Constants.UnlockId.Archer_Affinity_15);
		_mappedQuests.Add("archer_affinity_20", Constants.UnlockId.Archer_Affinity_20);
		_mappedQuests.Add("archer_affinity_25", Constants.UnlockId.Archer_Affinity_25);
		_mappedQuests.Add("archer_affinity_30", Constants.UnlockId.Archer_Affinity_30);
		_mappedQuests.Add("archer_affinity_35", Constants.UnlockId.Archer_Affinity_35);
		_mappedQuests.Add("archer_affinity_40", Constants.UnlockId.Archer_Affinity_40);
		_mappedQuests.Add("archer_affinity_45", Constants.UnlockId.Archer_Affinity_45);
		_mappedQuests.Add("archer_affinity_50", Constants.UnlockId.Archer_Affinity_50);
		_mappedQuests.Add("archer_affinity_55", Constants.UnlockId.Archer_Affinity_55);
		_mappedQuests.Add("archer_affinity_60", Constants.UnlockId.Archer_Affinity_60);
		_mappedQuests.Add("archer_affinity_65", Constants.UnlockId.Archer_Affinity_65);
		_mappedQuests.Add("archer_affinity_70", Constants.UnlockId.Archer_Affinity_70);
		_mappedQuests.Add("archer_affinity_75", Constants.UnlockId.Archer_Affinity_75);
		_mappedQuests.Add("archer_affinity_80", Constants.UnlockId.Archer_Affinity_80);
		_mappedQuests.Add("archer_affinity_85", Constants.UnlockId.Archer_Affinity_85);
		_mappedQuests.Add("archer_affinity_90", Constants.UnlockId.Archer_Affinity_90);
		_mappedQuests.Add("archer_affinity_95", Constants.UnlockId.Archer_Affinity_95);
		_mappedQuests.Add("archer_affinity_100", Constants.UnlockId.Archer_Affinity_100);

		_mappedQuests.Add("cleric_affinity_5", Constants.UnlockId.Cleric_Affinity_5);
		_mappedQuests.Add("cleric_affinity_10", Constants.UnlockId.Cleric_Affinity_10);
		_mappedQuests.Add("cleric_affinity_15", Constants.UnlockId.Cleric_Affinity_15);
		_mappedQuests.Add("cleric_affinity_20", Constants.UnlockId.Cleric_Affinity_20);
		_mappedQuests.Add("cleric_affinity_25", Constants.UnlockId.Cleric_Affinity_25);
		_mappedQuests.Add("cleric_affinity_30", Constants.UnlockId.Cleric_Affinity_30);
		_mappedQuests.Add("cleric_affinity_35", Constants.UnlockId.Cleric_Affinity_35);
		_mappedQuests.Add("cleric_affinity_40", Constants.UnlockId.Cleric_Affinity_40);
		_mappedQuests.Add("cleric_affinity_45", Constants.UnlockId.Cleric_Affinity_45);
		_mappedQuests.Add("cleric_affinity_50", Constants.UnlockId.Cleric_Affinity_50);
		_mappedQuests.Add("cleric_affinity_55", Constants.UnlockId.Cleric_Affinity_55);
		_mappedQuests.Add("cleric_affinity_60", Constants.UnlockId.Cleric_Affinity_60);
		_mappedQuests.Add("cleric_affinity_65", Constants.UnlockId.Cleric_Affinity_65);
		_mappedQuests.Add("cleric_affinity_70", Constants.UnlockId.Cleric_Affinity_70);
		_mappedQuests.Add("cleric_affinity_75", Constants.UnlockId.Cleric_Affinity_75);
		_mappedQuests.Add("cleric_affinity_80", Constants.UnlockId.Cleric_Affinity_80);
		_mappedQuests.Add("cleric_affinity_85", Constants.UnlockId.Cleric_Affinity_85);
		_mappedQuests.Add("cleric_affinity_90", Constants.UnlockId.Cleric_Affinity_90);
		_mappedQuests.Add("cleric_affinity_95", Constants.UnlockId.Cleric_Affinity_95);
		_mappedQuests.Add("cleric_affinity_100", Constants.UnlockId.Cleric_Affinity_100);

		_mappedQuests.Add("fighter_affinity_5", Constants.UnlockId.Fighter_Affinity_5);
		_mappedQuests.Add("fighter_affinity_10", Constants.UnlockId.Fighter_Affinity_10);
		_mappedQuests.Add("fighter_affinity_15", Constants.UnlockId.Fighter_Affinity_15);
		_mappedQuests.Add("fighter_affinity_20", Constants.UnlockId.Fighter_Affinity_20);
		_mappedQuests.Add("fighter_affinity_25", Constants.UnlockId.Fighter_Affinity_25);
		_mappedQuests.Add("fighter_affinity_30", Constants.UnlockId.Fighter_Affinity_30);
		_mappedQuests.Add("fighter_affinity_35", Constants.UnlockId.Fighter_Affinity_35);
		_mappedQuests.Add("fighter_affinity_40", Constants.UnlockId.Fighter_Affinity_40);
		_mappedQuests.Add("fighter_affinity_45", Constants.UnlockId.Fighter_Affinity_45);
		_mappedQuests.Add("fighter_affinity_50", Constants.UnlockId.Fighter_Affinity_50);
		_mappedQuests.Add("fighter_affinity_55", Constants.UnlockId.Fighter_Affinity_55);
		_mappedQuests.Add("fighter_affinity_60", Constants.UnlockId.Fighter_Affinity_60);
		_mappedQuests.Add("fighter_affinity_65", Constants.UnlockId.Fighter_Affinity_65);
		_mappedQuests.Add("fighter_affinity_70", Constants.UnlockId.Fighter_Affinity_70);
		_mappedQuests.Add("fighter_affinity_75", Constants.UnlockId.Fighter_Affinity_75);
		_mappedQuests.Add("fighter_affinity_80", Constants.UnlockId.Fighter_Affinity_80);
		_mappedQuests.Add("fighter_affinity_85", Constants.UnlockId.Fighter_Affinity_85);
		_mappedQuests.Add("fighter_affinity_90", Constants.UnlockId.Fighter_Affinity_90);
		_mappedQuests.Add("fighter_affinity_95", Constants.UnlockId.Fighter_Affinity_95);
		_mappedQuests.Add("fighter_affinity_100", Constants.UnlockId.Fighter_Affinity_100);

		_mappedQuests.Add("ninja_affinity_5", Constants.UnlockId.Ninja_Affinity_5);
		_mappedQuests.Add("ninja_affinity_10", Constants.UnlockId.Ninja_Affinity_10);
		_mappedQuests.Add("ninja_affinity_15", Constants.UnlockId.Ninja_Affinity_15);
		_mappedQuests.Add("ninja_affinity_20", Constants.UnlockId.Ninja_Affinity_20);
		_mappedQuests.Add("ninja_affinity_25", Constants.UnlockId.Ninja_Affinity_25);
		_mappedQuests.Add("ninja_affinity_30", Constants.UnlockId.Ninja_Affinity_30);
		_mappedQuests.Add("ninja_affinity_35", Constants.UnlockId.Ninja_Affinity_35);
		_mappedQuests.Add("ninja_affinity_40", Constants.UnlockId.Ninja_Affinity_40);
		_mappedQuests.Add("ninja_affinity_45", Constants.UnlockId.Ninja_Affinity_45);
		_mappedQuests.Add("ninja_affinity_50", Constants.UnlockId.Ninja_Affinity_50);
		_mappedQuests.Add("ninja_affinity_55", Constants.UnlockId.Ninja_Affinity_55);
		_mappedQuests.Add("ninja_affinity_60", Constants.UnlockId.Ninja_Affinity_60);
		_mappedQuests.Add("ninja_affinity_65", Constants.UnlockId.Ninja_Affinity_65);
		_mappedQuests.Add("ninja_affinity_70", Constants.UnlockId.Ninja_Affinity_70);
		_mappedQuests.Add("ninja_affinity_75", Constants.UnlockId.Ninja_Affinity_75);
		_mappedQuests.Add("ninja_affinity_80", Constants.UnlockId.Ninja_Affinity_80);
		_mappedQuests.Add("ninja_affinity_85", Constants.UnlockId.Ninja_Affinity_85);
		_mappedQuests.Add("ninja_affinity_90", Constants.UnlockId.Ninja_Affinity_90);
		_mappedQuests.Add("ninja_affinity_95", Constants.UnlockId.Ninja_Affinity_95);
		_mappedQuests.Add("ninja_affinity_100", Constants.UnlockId.Ninja_Affinity_100);

		_mappedQuests.Add("bard_affinity_5", Constants.UnlockId.Bard_Affinity_5);
		_mappedQuests.Add("bard_affinity_10", Constants.UnlockId.Bard_Affinity_10);
		_mappedQuests.Add("bard_affinity_15", Constants.UnlockId.Bard_Affinity_15);
		_mappedQuests.Add("bard_affinity_20", Constants.UnlockId.Bard_Affinity_20);
		_mappedQuests.Add("bard_affinity_25", Constants.UnlockId.Bard_Affinity_25);
		_mappedQuests.Add("bard_affinity_30", Constants.UnlockId.Bard_Affinity_30);
		_mappedQuests.Add("bard_affinity_35", Constants.UnlockId.Bard_Affinity_35);
		_mappedQuests.Add("bard_affinity_40", Constants.UnlockId.Bard_Affinity_40);
		_mappedQuests.Add("bard_affinity_45", Constants.UnlockId.Bard_Affinity_45);
		_mappedQuests.Add("bard_affinity_50", Constants.UnlockId.Bard_Affinity_50);
		_mappedQuests.Add("bard_affinity_55", Constants.UnlockId.Bard_Affinity_55);
		_mappedQuests.Add("bard_affinity_60", Constants.UnlockId.Bard_Affinity_60);
		_mappedQuests.Add("bard_affinity_65", Constants.UnlockId.Bard_Affinity_65);
		_mappedQuests.Add("bard_affinity_70", Constants.UnlockId.Bard_Affinity_70);
		_mappedQuests.Add("bard_affinity_75", Constants.UnlockId.Bard_Affinity_75);
		_mappedQuests.Add("bard_affinity_80", Constants.UnlockId.Bard_Affinity_80);
		_mappedQuests.Add("bard_affinity_85", Constants.UnlockId.Bard_Affinity_85);
		_mappedQuests.Add("bard_affinity_90", Constants.UnlockId.Bard_Affinity_90);
		_mappedQuests.Add("bard_affinity_95", Constants.UnlockId.Bard_Affinity_95);
		_mappedQuests.Add("bard_affinity_100", Constants.UnlockId.Bard_Affinity_100);

		// Pirate and noble affinity ids stop at 30 and follow the same three-part parsing.
		_mappedQuests.Add("pirate_affinity_5", Constants.UnlockId.Pirate_Affinity_5);
		_mappedQuests.Add("pirate_affinity_10", Constants.UnlockId.Pirate_Affinity_10);
		_mappedQuests.Add("pirate_affinity_15", Constants.UnlockId.Pirate_Affinity_15);
		_mappedQuests.Add("pirate_affinity_20", Constants.UnlockId.Pirate_Affinity_20);
		_mappedQuests.Add("pirate_affinity_25", Constants.UnlockId.Pirate_Affinity_25);
		_mappedQuests.Add("pirate_affinity_30", Constants.UnlockId.Pirate_Affinity_30);

		_mappedQuests.Add("noble_affinity_5", Constants.UnlockId.Noble_Affinity_5);
		_mappedQuests.Add("noble_affinity_10", Constants.UnlockId.Noble_Affinity_10);
		_mappedQuests.Add("noble_affinity_15", Constants.UnlockId.Noble_Affinity_15);
		_mappedQuests.Add("noble_affinity_20", Constants.UnlockId.Noble_Affinity_20);
		_mappedQuests.Add("noble_affinity_25", Constants.UnlockId.Noble_Affinity_25);
		_mappedQuests.Add("noble_affinity_30", Constants.UnlockId.Noble_Affinity_30);

		// These ids use "_Affinity_" with a capital A. The check in _AddQuestData is
		// case-sensitive, so they are not treated as affinity quests.
		_mappedQuests.Add("Subtract_Affinity_Points", Constants.UnlockId.Subtract_Affinity_Points);
		_mappedQuests.Add("Advanced_Manager_Unlock", Constants.UnlockId.Advanced_Manager_Unlock);

		_mappedQuests.Add("purchase_first_shop", Constants.UnlockId.Purchase_First_Shop);
		_mappedQuests.Add("purchase_forest_shop", Constants.UnlockId.Purchase_Forest_Shop);
		_mappedQuests.Add("purchase_desert_shop", Constants.UnlockId.Purchase_Desert_Shop);
		_mappedQuests.Add("purchase_snow_shop", Constants.UnlockId.Purchase_Snow_Shop);
		_mappedQuests.Add("purchase_island_shop", Constants.UnlockId.Purchase_Island_Shop);
		_mappedQuests.Add("unlock_island_shop", Constants.UnlockId.Unlock_Island_Shop);
		_mappedQuests.Add("unlock_snow_shop", Constants.UnlockId.Unlock_Snow_Shop);
		_mappedQuests.Add("unlock_desert_shop", Constants.UnlockId.Unlock_Desert_Shop);

		_mappedQuests.Add("beat_desert_area", Constants.UnlockId.Beat_Desert_Area);
		_mappedQuests.Add("beat_plains_area", Constants.UnlockId.Beat_Plains_Area);
		_mappedQuests.Add("beat_mountain_area", Constants.UnlockId.Beat_Mountain_Area);
		_mappedQuests.Add("beat_snow_area", Constants.UnlockId.Beat_Snow_Area);
		_mappedQuests.Add("beat_island_area", Constants.UnlockId.Beat_Island_Area);

		_mappedQuests.Add("unlock_forest_dungeon", Constants.UnlockId.Unlock_Forest_Dungeon);
		_mappedQuests.Add("unlock_desert_dungeon", Constants.UnlockId.Unlock_Desert_Dungeon);
		_mappedQuests.Add("unlock_plains_dungeon", Constants.UnlockId.Unlock_Plains_Dungeon);
		_mappedQuests.Add("unlock_mountain_dungeon", Constants.UnlockId.Unlock_Mountain_Dungeon);
		_mappedQuests.Add("unlock_snow_dungeon", Constants.UnlockId.Unlock_Snow_Dungeon);
		_mappedQuests.Add("unlock_island_dungeon", Constants.UnlockId.Unlock_Island_Dungeon);

		_mappedQuests.Add("unlock_another_forest_dungeon", Constants.UnlockId.Unlock_Another_Forest_Dungeon);
		_mappedQuests.Add("unlock_another_desert_dungeon", Constants.UnlockId.Unlock_Another_Desert_Dungeon);
		_mappedQuests.Add("unlock_another_plains_dungeon", Constants.UnlockId.Unlock_Another_Plains_Dungeon);
		_mappedQuests.Add("unlock_another_mountain_dungeon", Constants.UnlockId.Unlock_Another_Mountain_Dungeon);
		_mappedQuests.Add("unlock_another_snow_dungeon", Constants.UnlockId.Unlock_Another_Snow_Dungeon);
		_mappedQuests.Add("unlock_another_island_dungeon", Constants.UnlockId.Unlock_Another_Island_Dungeon);

		_mappedQuests.Add("unlock_mixed_forest_dungeon", Constants.UnlockId.Unlock_Mixed_Forest_Dungeon);
		_mappedQuests.Add("unlock_mixed_desert_dungeon", Constants.UnlockId.Unlock_Mixed_Desert_Dungeon);
		_mappedQuests.Add("unlock_mixed_plains_dungeon", Constants.UnlockId.Unlock_Mixed_Plains_Dungeon);
		_mappedQuests.Add("unlock_mixed_mountain_dungeon", Constants.UnlockId.Unlock_Mixed_Mountain_Dungeon);
		_mappedQuests.Add("unlock_mixed_snow_dungeon", Constants.UnlockId.Unlock_Mixed_Snow_Dungeon);
		_mappedQuests.Add("unlock_mixed_island_dungeon", Constants.UnlockId.Unlock_Mixed_Island_Dungeon);

		_mappedQuests.Add("unlock_desert_area", Constants.UnlockId.Unlock_Desert_Area);		
		_mappedQuests.Add("unlock_plains_area", Constants.UnlockId.Unlock_Plains_Area);
		_mappedQuests.Add("unlock_mountain_area", Constants.UnlockId.Unlock_Mountain_Area);		
		_mappedQuests.Add("unlock_snow_area", Constants.UnlockId.Unlock_Snow_Area);		
		_mappedQuests.Add("unlock_island_area", Constants.UnlockId.Unlock_Island_Area);		

		_mappedQuests.Add("purchase_pixel_isle_shop", Constants.UnlockId.Purchase_Pixel_Isle_Shop);
		_mappedQuests.Add("unlock_pixel_isle_shop", Constants.UnlockId.Unlock_Pixel_Isle_Shop);
		_mappedQuests.Add("unlock_pixel_isle_area", Constants.UnlockId.Unlock_Pixel_Isle_Area);

		_mappedQuests.Add("unlock_more_shops", Constants.UnlockId.Unlock_More_Shops);

		_mappedQuests.Add("unlock_park", Constants.UnlockId.Unlock_Park);
		_mappedQuests.Add("make_a_friend", Constants.UnlockId.Make_A_Friend);

		_mappedQuests.Add("unlock_endlessbag", Constants.UnlockId.unlock_endlessbag);
		_mappedQuests.Add("cave_endless_dungeon00", Constants.UnlockId.cave_endless_dungeon00);
		_mappedQuests.Add("cave_endless_dungeon01", Constants.UnlockId.cave_endless_dungeon01);
		_mappedQuests.Add("cave_endless_dungeon02", Constants.UnlockId.cave_endless_dungeon02);
		_mappedQuests.Add("cave_endless_dungeon03", Constants.UnlockId.cave_endless_dungeon03);

		_mappedQuests.Add("place_item", Constants.UnlockId.Place_Item);
		_mappedQuests.Add("upgrading_tables", Constants.UnlockId.Upgrading_Tables);
		_mappedQuests.Add("upgrade_table", Constants.UnlockId.Upgrade_Table);
	    _mappedQuests.Add("unlock_self_action", Constants.UnlockId.Self_Action);
	    _mappedQuests.Add("unlock_blacksmith_crafting", Constants.UnlockId.Blacksmith_Crafting);
		_mappedQuests.Add("unlock_merchant_selling", Constants.UnlockId.Merchant_Selling);
		_mappedQuests.Add("unlock_decorate_shops", Constants.UnlockId.Decorate_Shops);
		_mappedQuests.Add("unlock_pet_adoptions", Constants.UnlockId.Pet_Adoptions);
		_mappedQuests.Add("unlock_training_grounds", Constants.UnlockId.Training_Grounds);
		_mappedQuests.Add("unlock_salvage_equipment", Constants.UnlockId.Salvage_Equipment);
		_mappedQuests.Add("unlock_manage_shops", Constants.UnlockId.Manage_Shops);
		_mappedQuests.Add("train_friends", Constants.UnlockId.Train_Friends);

		_mappedQuests.Add("unlock_closet", Constants.UnlockId.Unlock_Closet);
		_mappedQuests.Add("unlock_bank", Constants.UnlockId.Unlock_Bank);
		_mappedQuests.Add("unlock_bulk_bin", Constants.UnlockId.Unlock_Bulk_Bin);
		_mappedQuests.Add("unlock_battle_prepare", Constants.UnlockId.Unlock_Battle_Prepare);
		_mappedQuests.Add("try_decoration_contest", Constants.UnlockId.Try_Decoration_Contest);
		_mappedQuests.Add("badge_explanation", Constants.UnlockId.Badge_Explanation);

		_mappedQuests.Add("unlock_recipe_set_1", Constants.UnlockId.Unlock_Recipe_Set_1);
		_mappedQuests.Add("unlock_recipe_set_2", Constants.UnlockId.Unlock_Recipe_Set_2);
		_mappedQuests.Add("unlock_recipe_set_3", Constants.UnlockId.Unlock_Recipe_Set_3);
		_mappedQuests.Add("unlock_ingredient_products_1", Constants.UnlockId.Unlock_Ingredient_Products_1);
		_mappedQuests.Add("unlock_ingredient_products_2", Constants.UnlockId.Unlock_Ingredient_Products_2);
		_mappedQuests.Add("unlock_ingredient_products_3", Constants.UnlockId.Unlock_Ingredient_Products_3);

		_mappedQuests.Add("unlock_outfit_set_1", Constants.UnlockId.Unlock_Outfit_Set_1);
		_mappedQuests.Add("unlock_outfit_set_2", Constants.UnlockId.Unlock_Outfit_Set_2);
		_mappedQuests.Add("unlock_outfit_set_3", Constants.UnlockId.Unlock_Outfit_Set_3);

		_mappedQuests.Add("unlock_shape_bag", Constants.UnlockId.Unlock_Shape_Bag);
		_mappedQuests.Add("unlock_shape_bag_2", Constants.UnlockId.Unlock_Shape_Bag_2);
		_mappedQuests.Add("unlock_medic_bag", Constants.UnlockId.Unlock_Medic_Bag);
		_mappedQuests.Add("unlock_branded_bag", Constants.UnlockId.Unlock_Branded_Bag);
		_mappedQuests.Add("unlock_daily_bag", Constants.UnlockId.Unlock_Daily_Bag);
		_mappedQuests.Add("unlock_night_bag", Constants.UnlockId.Unlock_Night_Bag);
		_mappedQuests.Add("unlock_cross_bag", Constants.UnlockId.Unlock_Cross_Bag);
		_mappedQuests.Add("unlock_full_bag", Constants.UnlockId.Unlock_Full_Bag);
		_mappedQuests.Add("unlock_shoe_bag", Constants.UnlockId.Unlock_Shoe_Bag);
		_mappedQuests.Add("unlock_fish_bag", Constants.UnlockId.Unlock_Fish_Bag);
		_mappedQuests.Add("unlock_tote_bag", Constants.UnlockId.Unlock_Tote_Bag);

		_mappedQuests.Add("unlock_decor_set_4", Constants.UnlockId.Unlock_Decor_Set_4);
		_mappedQuests.Add("unlock_decor_set_5", Constants.UnlockId.Unlock_Decor_Set_5);
		_mappedQuests.Add("unlock_decor_set_6", Constants.UnlockId.Unlock_Decor_Set_6);
		_mappedQuests.Add("unlock_decor_set_7", Constants.UnlockId.Unlock_Decor_Set_7);
		_mappedQuests.Add("unlock_decor_set_8", Constants.UnlockId.Unlock_Decor_Set_8);
		_mappedQuests.Add("unlock_decor_set_9", Constants.UnlockId.Unlock_Decor_Set_9);
		_mappedQuests.Add("unlock_decor_set_10", Constants.UnlockId.Unlock_Decor_Set_10);

		_mappedQuests.Add("unlock_feather_recipes", Constants.UnlockId.Unlock_Feather_Recipes);
		_mappedQuests.Add("unlock_horn_recipes", Constants.UnlockId.Unlock_Horn_Recipes);
		_mappedQuests.Add("unlock_paper_recipes", Constants.UnlockId.Unlock_Paper_Recipes);
		_mappedQuests.Add("unlock_stone_recipes", Constants.UnlockId.Unlock_Stone_Recipes);
		_mappedQuests.Add("unlock_fang_recipes", Constants.UnlockId.Unlock_Fang_Recipes);
		_mappedQuests.Add("unlock_silk_recipes", Constants.UnlockId.Unlock_Silk_Recipes);
		_mappedQuests.Add("unlock_cotton_recipes", Constants.UnlockId.Unlock_Cotton_Recipes);
		_mappedQuests.Add("unlock_petal_recipes_misc", Constants.UnlockId.unlock_petal_recipes_misc);
		_mappedQuests.Add("unlock_powder_recipes_misc", Constants.UnlockId.unlock_powder_recipes_misc);
		_mappedQuests.Add("unlock_stone_recipes_misc", Constants.UnlockId.unlock_stone_recipes_misc);
		_mappedQuests.Add("unlock_scale_recipes_misc", Constants.UnlockId.unlock_scale_recipes_misc);
		_mappedQuests.Add("unlock_horn_recipes_misc", Constants.UnlockId.unlock_horn_recipes_misc);
		_mappedQuests.Add("unlock_powder_recipes", Constants.UnlockId.Unlock_Powder_Recipes);
		_mappedQuests.Add("unlock_bone_recipes", Constants.UnlockId.Unlock_Bone_Recipes);
		_mappedQuests.Add("unlock_string_recipes", Constants.UnlockId.Unlock_String_Recipes);
		_mappedQuests.Add("unlock_shell_recipes", Constants.UnlockId.Unlock_Shell_Recipes);
		_mappedQuests.Add("unlock_branch_recipes", Constants.UnlockId.Unlock_Branch_Recipes);
		_mappedQuests.Add("unlock_petal_recipes", Constants.UnlockId.Unlock_Petal_Recipes);
		_mappedQuests.Add("unlock_scale_recipes", Constants.UnlockId.Unlock_Scale_Recipes);
		_mappedQuests.Add("unlock_silver_recipes", Constants.UnlockId.Unlock_Silver_Recipes);
		_mappedQuests.Add("unlock_branch_recipes_2", Constants.UnlockId.Unlock_Branch_Recipes_2);
		_mappedQuests.Add("unlock_wool_recipes_2", Constants.UnlockId.Unlock_Wool_Recipes_2);
		_mappedQuests.Add("unlock_feather_recipes_2", Constants.UnlockId.Unlock_Feather_Recipes_2);
		_mappedQuests.Add("unlock_horn_recipes_3", Constants.UnlockId.Unlock_Horn_Recipes_3);
		_mappedQuests.Add("unlock_wool_recipes_3", Constants.UnlockId.Unlock_Wool_Recipes_3);
		_mappedQuests.Add("unlock_feather_recipes_3", Constants.UnlockId.Unlock_Feather_Recipes_3);

		_mappedQuests.Add("unlock_horn_recipes_2", Constants.UnlockId.Unlock_Horn_Recipes_2);
		_mappedQuests.Add("unlock_petal_recipes_2", Constants.UnlockId.Unlock_Petal_Recipes_2);
		_mappedQuests.Add("unlock_scale_recipes_2", Constants.UnlockId.Unlock_Scale_Recipes_2);
		_mappedQuests.Add("unlock_silk_recipes_2", Constants.UnlockId.Unlock_Silk_Recipes_2);
		_mappedQuests.Add("unlock_fang_recipes_2", Constants.UnlockId.Unlock_Fang_Recipes_2);
		_mappedQuests.Add("unlock_cotton_recipes_2", Constants.UnlockId.Unlock_Cotton_Recipes_2);
		_mappedQuests.Add("unlock_stone_recipes_2", Constants.UnlockId.Unlock_Stone_Recipes_2);
		_mappedQuests.Add("unlock_powder_recipes_2", Constants.UnlockId.Unlock_Powder_Recipes_2);
		_mappedQuests.Add("unlock_bone_recipes_2", Constants.UnlockId.Unlock_Bone_Recipes_2);
		_mappedQuests.Add("unlock_string_recipes_2", Constants.UnlockId.Unlock_String_Recipes_2);
		_mappedQuests.Add("unlock_shell_recipes_2", Constants.UnlockId.Unlock_Shell_Recipes_2);

		_mappedQuests.Add("unlock_pirate_recipes", Constants.UnlockId.unlock_pirate_recipes);
		_mappedQuests.Add("unlock_sword_recipe_1", Constants.UnlockId.unlock_sword_recipe_1);
		_mappedQuests.Add("unlock_gold_recipes", Constants.UnlockId.Unlock_Gold_Recipes);
		_mappedQuests.Add("unlock_gossamer_recipes", Constants.UnlockId.Unlock_Gossamer_Recipes);
		_mappedQuests.Add("unlock_sapphire_recipes", Constants.UnlockId.Unlock_Sapphire_Recipes);
		_mappedQuests.Add("first_time_puzzle", Constants.UnlockId.First_Time_Puzzle);
		_mappedQuests.Add("obtained_first_item", Constants.UnlockId.Obtained_First_Item);
		_mappedQuests.Add("first_time_shop", Constants.UnlockId.First_Time_Shop);
		_mappedQuests.Add("built_first_shelf", Constants.UnlockId.Built_First_Shelf);
		_mappedQuests.Add("unlock_customer_wave", Constants.UnlockId.Unlock_Customer_Wave);
		_mappedQuests.Add("unlock_polish_rag", Constants.UnlockId.Unlock_Polish_Rag);
		_mappedQuests.Add("unlock_second_shop", Constants.UnlockId.Unlock_Second_Shop);

		_mappedQuests.Add("contest_event", Constants.UnlockId.Contest_Event);
		_mappedQuests.Add("ending_event", Constants.UnlockId.Ending_Event);
		_mappedQuests.Add("decoration_event", Constants.UnlockId.Decoration_Event);
		_mappedQuests.Add("payment_event", Constants.UnlockId.Payment_Event);
		_mappedQuests.Add("pay_off_student_loan", Constants.UnlockId.Pay_Off_Student_Loan);

		#endregion //QuestIds

		#region ParticleDefinitions
		// Resource paths for the particle effects; GetParticleEffectStringId returns null and logs
		// a warning for any effect missing here.
		_dictParticleEffects = new Dictionary<Constants.ParticleEffect, string>();
		_dictParticleEffects.Add(Constants.ParticleEffect.Alert, "Effects/Alert");
		_dictParticleEffects.Add(Constants.ParticleEffect.DustOff, "Effects/DustOff");
		_dictParticleEffects.Add(Constants.ParticleEffect.ItemPlacement, "Effects/ItemPlacement");
		_dictParticleEffects.Add(Constants.ParticleEffect.Polish, "Effects/Polish");
		_dictParticleEffects.Add(Constants.ParticleEffect.PolishLooping, "Effects/PolishLooping");
		_dictParticleEffects.Add(Constants.ParticleEffect.SoldEffect, "Effects/SoldEffect");
		_dictParticleEffects.Add(Constants.ParticleEffect.TreasureEffect, "Effects/TreasureEffect");
		_dictParticleEffects.Add(Constants.ParticleEffect.CelebrateEffect, "Effects/CelebrateEffect");
		_dictParticleEffects.Add(Constants.ParticleEffect.CelebrateEffectSmall, "Effects/CelebrateEffectSmall");
		_dictParticleEffects.Add(Constants.ParticleEffect.BadgeEffect, "Effects/BadgeEffect");
		_dictParticleEffects.Add(Constants.ParticleEffect.BadgeEffect2, "Effects/BadgeEffect2");
		_dictParticleEffects.Add(Constants.ParticleEffect.LevelUpEffect, "Effects/LevelupEffect");
		_dictParticleEffects.Add(Constants.ParticleEffect.WaterPlant, "Effects/WaterPlant");
		#endregion //ParticleDefinitions

		// Data Dictionaries need to be cleared before being loaded (if a load happens multiple times)
		_dictFixtures = new Dictionary<string, FixtureData>();
		_dictEquipment = new Dictionary<string, EquipmentData>();
		_dictCharacters = new Dictionary<string, CharacterData>();
		_dictEnemies = new Dictionary<string, EnemyData>();
		_dictPets = new Dictionary<string, PetData>();
		_dictAnimators = new Dictionary<string, AnimatorData>();
		// Also replaces the dictionary made in the constructor, so quests from an earlier load are
		// dropped.
		_dictQuests = new Dictionary<Constants.UnlockId, UnlockData>();
		_dictIngredients = new Dictionary<string, BaseItemData>();
		_dictRecipes = new Dictionary<string, RecipeData>();
		_listEquipRecipes = new List<string>();
		_listBoutiqueDecorations = new List<string>();
		_listRestaurantEquipment = new List<string>();
		_dictProducts = new Dictionary<string, ProductData>();
		_dictDecorations = new Dictionary<string, DecorationData>();
		_dictOutfitSpriteToId = new Dictionary<string, string>();
		_dictConversations = new Dictionary<string, ConversationData>();
		_dictRewards = new Dictionary<string, RewardData>();
		_dictRewardByLevel = new Dictionary<int, List<string>>();
		_dictDungeons = new Dictionary<string, DungeonData>();
		_dictWorlds = new Dictionary<string, WorldData>();
		_dictCostumes = new Dictionary<string, BaseItemData>();
		_dictSkills = new Dictionary<string, SkillData>();
		_dictConsumePower = new Dictionary<string, ConsumePower>();
		_dictBags = new Dictionary<string, BagData>();
		_dictBadges = new Dictionary<string, BadgeData>();
		_dictPolls = new Dictionary<string, PollData>();
		_dictMissions = new Dictionary<string, MissionData>();
		_dictMissionsByChar = new Dictionary<string, List<string>>();
		_listAffinityMissions = new List<string>();
		_dictAffinityQuests = new Dictionary<Constants.HeroClass, List<AffinityData>>();
		_dictCategorizedEquip = new Dictionary<string, List<string>>();
		_dictCategorizedSkills = new Dictionary<string, List<string>>();
		// Rebuilt empty here and refilled only as quest rows with sell or buy ids are added.
		_soldValuesToCheck = new List<int>();
		// Left empty by loading; GetRandomCharacterId needs it filled by ForceAddToKeyList or by
		// its own rebuild.
		_keyList = new List<string>();

		// Bags are read before the other files. The return values of both loaders are ignored, so
		// a failure shows up only as a logged message and missing entries.
		_LoadBagData();

		_LoadData();

		// Printed even when a loader failed and logged an error.
		Debug.Log("*********Data Initialized*********");
	}

	/// <summary>
	/// Reads Data/bags, a line-based format rather than CSV. The first line gives the count; each
	/// bag then has four lines (id, rows, columns, belt size), followed by rows×columns lines with
	/// one integer each. Only the text after the first '=' is read, so the key names on those lines
	/// are not checked. For example, count=1, id=a, rows=2, cols=3, belt=1 is followed by six value
	/// lines that fill [0,0], [0,1], [0,2], [1,0] and so on. Returns true on success.
	/// </summary>
	private bool _LoadBagData()
    {
        try
        {
            TextAsset bagFile = Resources.Load("Data/bags") as TextAsset;
            string[] lines = bagFile.text.Split('\n');
            int readLineId = 1;
            // Every header read trims a trailing '\r' so files with Windows line endings parse; a
            // line without '=' makes index 1 throw.
            int bagCount = Convert.ToInt32(lines[0].Split('=')[1].Trim('\r'));
            for (int c = 0; c < bagCount; c++)
            {
                string bagId = lines[readLineId].Split('=')[1].Trim('\r');
                readLineId++;
                int numRows = Convert.ToInt32(lines[readLineId].Split('=')[1].Trim('\r'));
                readLineId++;
                int numCols = Convert.ToInt32(lines[readLineId].Split('=')[1].Trim('\r'));
                readLineId++;
                int beltSize = Convert.ToInt32(lines[readLineId].Split('=')[1].Trim('\r'));
                readLineId++;

                BagData data = new BagData();
                // Values are stored row by row in file order; readLineId moves forward one line
                // per cell.
                data.m_BagValues = new int[numRows, numCols];
                data.m_BeltSize = beltSize;
                for (int r = 0; r < numRows; r++)
                {
                    for (int l = 0; l < numCols; l++)
                    {
                        data.m_BagValues[r, l] = Convert.ToInt32(lines[readLineId].Trim('\r'));
                        readLineId++;
                    }
                }
                // A repeated bag id throws here. The catch then stops reading, keeping the bags
                // already added.
                _dictBags.Add(bagId, data);
            }

            return true;
        }
        catch (Exception e)
        {
            // Any missing file, bad number or short file ends up here and returns false.
            HelperGlobals.Instance.SendMessage("BAG INFO COULD NOT BE READ: " + e, Constants.DebugType.Error);
        }
        return false;
    }

	/// <summary>
	/// Parses every file in _paths. The first line of each file is a header and is skipped. Each
	/// remaining line is split on commas after handling escapes, and the fields are passed by
	/// column position to the matching constructor or add method. Any exception stops the whole
	/// load, logs the last recorded line, and returns false with _isLoaded unset; entries added
	/// before the failure remain.
	/// </summary>
	private bool _LoadData()
	{
		// Only warns; loading goes on and appends into whatever collections currently exist.
		if(_isLoaded) HelperGlobals.Instance.SendMessage("Why are you loading the data again???", Constants.DebugType.Warning);
		
		// Holds the last row or stage name so the catch block can report where loading stopped.
		string line = null;
		try
		{
			foreach(string path in _paths)
			{
				// A missing asset makes the cast yield null, and reading .text then throws into
				// the catch below.
				TextAsset loadFile = Resources.Load(path) as TextAsset;
				string[] lines = loadFile.text.Split('\n');

				// Starting at 1 skips the header row.
				for (int i = 1; i < lines.Length; i++)
				{
					// The empty test comes before the '\r' trim, so only lines that are completely
					// empty are skipped here.
					if(lines[i] == string.Empty) continue; // Skip blank lines like the last in the file

					lines[i] = lines[i].Trim('\r');

					// An escaped comma "\," is swapped for a token so Split will not break the
					// field there, then put back per field. For example, Hi\, there,5 becomes the
					// fields "Hi, there" and "5".
					if(lines[i].Contains("\\,"))
					{
						lines[i] = lines[i].Replace("\\,", "&comma");
					}

					// A literal backslash-n in the text becomes a real newline in the field.
					if(lines[i].Contains("\\n"))
					{
						lines[i] = lines[i].Replace("\\n", "\n");
					}

					string[] thisLine = lines[i].Split(',');

					for (int j = 0; j < thisLine.Length; j++)
					{
						if(thisLine[j].Contains("&comma"))
						{
							thisLine[j] = thisLine[j].Replace("&comma", ",");
						}

						// A {id} placeholder in a field is replaced by that character's name from
						// _dictCharacters. Only the first brace pair in the field is resolved. A
						// placeholder id that is not loaded throws KeyNotFoundException and aborts
						// the load.
						if(thisLine[j].Contains("{") && thisLine[j].Contains("}"))
						{
							int startDef = thisLine[j].IndexOf("{");
							int endDef = thisLine[j].IndexOf("}");
							string thisDef = thisLine[j].Substring(startDef + 1, endDef - startDef - 1);
							
							string dataToReplace = _dictCharacters[thisDef].name;

							// Replace swaps every copy of that exact token in the field. For
							// example, "{warrior00} and {warrior00}" resolves both copies in one
							// step.
							thisLine[j] = thisLine[j].Replace(thisLine[j].Substring(startDef, endDef - startDef + 1), dataToReplace);
						}
					}

					// Empty fields become null, so constructors receive null instead of "" and
					// column checks such as thisLine[8] != null work. int.Parse on such a field
					// throws.
					for (int j = 0; j < thisLine.Length; j++)
					{
						if(thisLine[j] == string.Empty)
						{
							thisLine[j] = null;
						}
					}

					// Stored after escaping and placeholder handling, so a failing Parse or
					// constructor below reports this row.
					line = lines[i];

					// Skills: column 10 is an optional float and is passed as -1 when empty;
					// column 5 must be an integer.
					if(path == "Data/skills")
					{
						float f10 = -1.0f;
						if( thisLine[10] != null ) f10 = float.Parse(thisLine[10]); 

						_AddSkillData(thisLine[0], 
							thisLine[1], 
							thisLine[2], 
							thisLine[3], 
							thisLine[4], 
							int.Parse(thisLine[5]),  
							thisLine[6], 
							thisLine[7], 
							thisLine[8],  
							thisLine[9], 
							f10, 
							thisLine[11]);
					}
					else if(path == "Data/fixtures")
					{
						// Fixtures: columns 1 to 16 go to the constructor; 5, 6 and 7 must be
						// integers and 12 a float.
						FixtureData newFixture = new FixtureData (thisLine [1], 
							thisLine [2], 
							thisLine [3], 
							thisLine [4], 
							int.Parse (thisLine [5]), 
							int.Parse (thisLine [6]), 
							int.Parse (thisLine [7]), 
							thisLine [8],
							thisLine [9],
							thisLine [10],
							thisLine [11],
							float.Parse (thisLine [12]),
							thisLine [13],
							thisLine [14],
							thisLine [15],
							thisLine [16]);
							
						// The key is column 0; a repeated key throws and stops every remaining
						// file, which holds for all the Add calls below as well.
						_dictFixtures.Add(thisLine[0], newFixture);
					}
					else if(path == "Data/equipment")
					{
						// Equipment goes through _AddEquipmentData so the category and restaurant
						// lists are filled too; columns 5, 11, 12 and 13 must be integers.
						_AddEquipmentData(thisLine[0], 
						   	thisLine[1], 
							thisLine[2],  
							thisLine[3], 
							thisLine[4], 
							int.Parse(thisLine[5]),  
							thisLine[6], 
							thisLine[7], 
							thisLine[8],  
							thisLine[9], 
							thisLine[10],
							int.Parse(thisLine[11]), 
							int.Parse(thisLine[12]), 
							int.Parse(thisLine[13]),   
							thisLine[14], 
							thisLine[15]);
					}
					else if(path == "Data/characters")
					{
						// Characters are keyed by column 0, which is the id that {id} placeholders
						// in later files refer to; column 10 must be an integer.
						_dictCharacters.Add (thisLine [0], new CharacterData (thisLine [1], 
							thisLine [2], 
							thisLine [3], 
							thisLine [4], 
							thisLine [5], 
							thisLine [6], 
							thisLine [7], 
							thisLine [8], 
							thisLine [9], 
							int.Parse (thisLine [10]), 
							thisLine [11], 
							thisLine [12], 
							thisLine [13], 
							thisLine [14], 
							thisLine [15], 
							thisLine [16], 
							thisLine [17]));
					}
					else if(path == "Data/animators")
					{
						_dictAnimators.Add (thisLine [0], new AnimatorData (thisLine [1], 
							thisLine [2], 
							thisLine [3], 
							thisLine [4], 
							thisLine [5]));
					}
					else if(path == "Data/enemies")
					{
						_dictEnemies.Add (thisLine [0], new EnemyData (thisLine [1],
							thisLine [2],
							thisLine [3],
							thisLine [4],
							int.Parse(thisLine [5]),
							thisLine [6],
							thisLine [7],
							int.Parse(thisLine [8]),
							int.Parse(thisLine [9]),
							thisLine [10]));
					}
					else if(path == "Data/pets")
					{
						_dictPets.Add (thisLine [0], new PetData (thisLine [1], 
							thisLine [2], 
							thisLine [3], 
							thisLine [4], 
							int.Parse (thisLine [5]), 
							thisLine [6], 
							thisLine [7], 
							int.Parse (thisLine [8]), 
							thisLine [9],
							int.Parse (thisLine [10])));
					}
					else if(path == "Data/quests")
					{
						// Quest rows go through _AddQuestData. A row whose id is not in
						// _mappedQuests is skipped with a warning, and loading goes on.
						_AddQuestData(thisLine [0], new UnlockData(thisLine [1], 
							thisLine [2], 
							thisLine [3], 
							thisLine [4], 
							thisLine [5], 
							int.Parse(thisLine[6]),
							thisLine[7],
							thisLine[8],
							thisLine[9],
							thisLine[10]));
					}
					else if(path == "Data/recipes")
					{
						// Column 2 of each recipe is also recorded for IsCraftedItem.
						_dictRecipes.Add(thisLine[0], new RecipeData(thisLine[1], thisLine[2], thisLine[3], thisLine[4], int.Parse(thisLine[5]), thisLine[6], thisLine[7], thisLine[8]));
						_listEquipRecipes.Add(thisLine[2]);
					}
					else if(path == "Data/decorations")
					{
						DecorationData newDec = new DecorationData(thisLine[1], thisLine[2], thisLine[3], thisLine[4], int.Parse(thisLine[5]), thisLine[6], thisLine[7], thisLine[8], thisLine[9]);
						_dictDecorations.Add(thisLine[0], newDec);
						// Only outfit-type decorations are indexed by sprite.
						if(newDec.Type == Constants.DecorationCategory.Outfit)
						{
							_dictOutfitSpriteToId.Add(newDec.sprite, thisLine[0]);
						}
						if(thisLine[8] != null)
						{
							// The type check compares column 1 in lower case, while column 8 must
							// be exactly "boutique".
							if(thisLine[8] == "boutique" && thisLine[1].ToLower() == "outfit")
							{
								_listBoutiqueDecorations.Add(thisLine[0]);
							}
						}
					}
					else if(path == "Data/products")
					{
						_dictProducts.Add(thisLine[0], new ProductData(thisLine[1], thisLine[2], thisLine[3], thisLine[4], int.Parse(thisLine[5]), thisLine[6]));
					}
					else if(path == "Data/conversations")
					{
						_dictConversations.Add(thisLine[0], new ConversationData(thisLine[1], thisLine[2], thisLine[3], thisLine[4]));
					}
					else if(path == "Data/rewards")
					{
						// An empty or non-numeric column 6 leaves the limit at 0, so such rewards
						// count as available from level 0.
						int characterLimit = 0;
						int.TryParse(thisLine[6], out characterLimit); // No error checking, cuz if nothing specified then we don't care
						_dictRewards.Add(thisLine[0], new RewardData(thisLine[1], thisLine[2], int.Parse(thisLine[3]), thisLine[4], thisLine[5], characterLimit));
						// Rewards with a limit of 0 or more are added, once each, to the list for
						// that limit, which GetRewardDataList and GetRewardTypeCount read.
						if(characterLimit >= 0)
						{
							List<string> listOfRewards;
							if(_dictRewardByLevel.ContainsKey(characterLimit) != true)
							{
								listOfRewards = new List<string>();
								_dictRewardByLevel.Add(characterLimit, listOfRewards);
							}

							listOfRewards = _dictRewardByLevel[characterLimit];
							if(listOfRewards.Contains(thisLine[0]) != true)
							{
								listOfRewards.Add(thisLine[0]);
							}
						}
					}
					else if (path =="Data/dungeons")
					{
						// Dungeons have 22 columns; columns 5, 10, 15 to 19 and 21 must be
						// integers.
						_dictDungeons.Add(thisLine[0], new DungeonData(thisLine[1], thisLine[2], thisLine[3], thisLine[4], int.Parse(thisLine[5]), thisLine[6], thisLine[7], 
							thisLine[8], thisLine[9], int.Parse(thisLine[10]), thisLine[11], thisLine[12], thisLine[13], thisLine[14], int.Parse(thisLine[15]),
							int.Parse(thisLine[16]),int.Parse(thisLine[17]),int.Parse(thisLine[18]),int.Parse(thisLine[19]),thisLine[20], int.Parse(thisLine[21])));
					}
					else if (path =="Data/worlds")
					{
						_dictWorlds.Add(thisLine[0], new WorldData(thisLine[1], thisLine[2], thisLine[3], thisLine[4], int.Parse(thisLine[5]), thisLine[6],
							thisLine[7], thisLine[8], thisLine[9], thisLine[10], thisLine[11], thisLine[12], thisLine[13], thisLine[14], thisLine[15]));
					}
					else if(path == "Data/consumepower")
					{
						// Consume powers go through _AddConsumePowerData; column 5 must be an
						// integer.
						_AddConsumePowerData(thisLine[0],
							thisLine[1],
							thisLine[2],
							thisLine[3],
							thisLine[4],
							int.Parse(thisLine[5]),
							thisLine[6],
							thisLine[7]);
					}
					else if(path == "Data/badges")
					{
						_dictBadges.Add(thisLine[0], new BadgeData(thisLine[1], thisLine[2], thisLine[3], thisLine[4], int.Parse(thisLine[5]), thisLine[6], thisLine[7]));
					}
					else if(path == "Data/polls")
					{
						_dictPolls.Add(thisLine[0], new PollData(thisLine[1], thisLine[2], thisLine[3], thisLine[4], thisLine[5], thisLine[6], thisLine[7], thisLine[8], thisLine[9]));
					}
					else if(path == "Data/missions")
					{
						// Missions with column 1 equal to "affinity" go to the affinity list;
						// every other mission is grouped by the character id in column 2.
						_dictMissions.Add(thisLine[0], new MissionData(thisLine[1], thisLine[2], thisLine[3], thisLine[4], thisLine[5], int.Parse(thisLine[6]), int.Parse(thisLine[7]), thisLine[8], thisLine[9], thisLine[10]));
						if(thisLine[1] == "affinity")
						{
							_listAffinityMissions.Add(thisLine[0]);
						}
						else
						{
							if(!_dictMissionsByChar.ContainsKey(thisLine[2]))
							{
								_dictMissionsByChar.Add(thisLine[2], new List<string>());
							}
							_dictMissionsByChar[thisLine[2]].Add(thisLine[0]);
						}
					}
				}
			}

			// These checks need to happen after the last reading of the data - chicken and egg problem
			line = "Checking Quest Rewards";
			// These steps need all files loaded: reward checks look up fixtures and worlds, and
			// the fixture check looks up skills. The event steps read the game mode from
			// PlayerGlobals, so the mode must be set before Init.
			_DoQuestRewardCheck();
			line = "Checking Fixture Skills";
			_DoFixtureSkillCheck();
			line = "Checking Loan Events";
			_DoLoanEvents();
			line = "Checking Contest Events";
			_DoContestEvents();
			
			// Reached only when every file and check finished without an exception.
			_isLoaded = true;
			return _isLoaded;	
		}
		catch(Exception e)
		{
			// Reports the message and the last recorded row or stage; partly filled collections
			// are kept.
			HelperGlobals.Instance.SendMessage("Error Code [" + e.Message + "] from line " + line, Constants.DebugType.Error);
		}
			
		return false;
	}

	public bool IsDataLoaded()
	{
		return _isLoaded;
	}
	#endregion

	/// <summary>
	/// Returns the live ascending threshold list built by _AddQuestData, not a copy.
	/// </summary>
	public List<int> GetSoldItemCheckValues() { return _soldValuesToCheck; }

	/// <summary>
	/// Adds an equipment entry and files its id under category s7 in _dictCategorizedEquip. The
	/// restaurant test reads secondary_category from the new entry rather than from a raw column.
	/// </summary>
	private bool _AddEquipmentData(string id, string s1, string s2, string s3, string s4, int n5, 
		string s6, string s7, string s8, string s9, string s10,
		int n11, int n12, int n13, string s14, string s15)
	{
		_dictEquipment.Add(id, new EquipmentData(s1, s2, s3, s4, n5, s6, s7, s8, s9, s10, n11, n12, n13, s14, s15));

		if(_dictCategorizedEquip.ContainsKey(s7) == false)
		{
			_dictCategorizedEquip.Add(s7, new List<string>());
		}
		_dictCategorizedEquip[s7].Add(id);

		if(_dictEquipment[id].secondary_category == "buff" || _dictEquipment[id].secondary_category == "seed" )
		{
			_listRestaurantEquipment.Add(id);
		}

		return true;
	}

	/// <summary>
	/// Adds a skill and groups its id under s1, the first data column after the id.
	/// </summary>
	private bool _AddSkillData(string id, string s1, string s2, string s3, string s4, int n5, 
		string s6, string s7, string s8, string s9, float f10, string s11)
	{
		_dictSkills.Add(id, new SkillData(s1, s2, s3, s4, n5, s6, s7, s8, s9, f10, s11));

		if(_dictCategorizedSkills.ContainsKey(s1) == false)
		{
			_dictCategorizedSkills.Add(s1, new List<string>());
		}
		_dictCategorizedSkills[s1].Add(id);

		return true;
	}

	private bool _AddConsumePowerData(string id, string s1, string s2, string s3, string s4, int n5, string s6, string s7)
	{
		_dictConsumePower.Add(id, new ConsumePower(s1, s2, s3, s4, n5, s6, s7));

		return true;
	}

	/// <summary>
	/// Adds a quest under its mapped UnlockId and derives extra indexes from the shape of the id.
	/// For affinity ids it records class, threshold and parity gender. For sell and buy ids it
	/// inserts the numeric threshold into _soldValuesToCheck. Returns false only for an unmapped
	/// id; a repeated UnlockId makes Add throw.
	/// </summary>
	private bool _AddQuestData(string id, UnlockData data)
	{
		if (_mappedQuests.ContainsKey(id) == false)
		{
			HelperGlobals.Instance.SendMessage("Cannot find quest id " + id, Constants.DebugType.Warning);
			return false;	
		}

		_dictQuests.Add(_mappedQuests[id], data);
		if(id.Contains("_affinity_"))
		{
			// Only three-part ids are parsed. For example, mage_affinity_15 gives class "mage",
			// affinity 15 and gender value 0, with data.unlock as the prerequisite.
			string[] testSplit = id.Split('_');
			if(testSplit.Length == 3)
			{
				Constants.HeroClass classType = Constants.GetHeroClassEnum(testSplit[0]);
				int affinity = int.Parse(testSplit[2]);
				int genderId = affinity % 2 == 0 ? 1:0;
				Constants.Gender gender = (Constants.Gender)genderId;

				if(_dictAffinityQuests.ContainsKey(classType) == false)
				{
					_dictAffinityQuests.Add(classType, new List<AffinityData>());
				}
				List<AffinityData> listOfQuests = _dictAffinityQuests[classType];
				listOfQuests.Add(new AffinityData(_mappedQuests[id], data.unlock, affinity, gender));
			}
		}

		// The same three-part split applies here. For example, sell_total_100 gives the value 100,
		// and buy_shelf_5 gives 5.
		if(id.Contains("sell_weapon_") || id.Contains("sell_armor_") || id.Contains("sell_other_") 
			|| id.Contains("buy_shelf_") || id.Contains("buy_decoration_") || id.Contains("sell_total_"))
		{
			string[] testSplit = id.Split('_');
			if(testSplit.Length == 3)
			{
				string thisString = testSplit[1];
				int thisValue = 0;
				if(!int.TryParse(testSplit[2], out thisValue))
				{
					HelperGlobals.Instance.SendMessage("There is a quest that is using a reserved word " + thisString + ": " + id, Constants.DebugType.Warning);
				}
				else
				{
					// Keeps the list ascending without duplicates. Adding 15 to [5, 10, 25] fails
					// the "greater than last" test, and the loop inserts it before 25, giving [5,
					// 10, 15, 25]. Zero and negative values are ignored.
					if(thisValue > 0 && _soldValuesToCheck.Contains(thisValue) == false)
					{
						if(_soldValuesToCheck.Count == 0)
						{
							_soldValuesToCheck.Add(thisValue);
						}
						else if (thisValue > _soldValuesToCheck[_soldValuesToCheck.Count - 1])
						{
							_soldValuesToCheck.Add(thisValue);
						}
						else
						{
							for (int i = 0; i < _soldValuesToCheck.Count; i++)
							{
								if(thisValue < _soldValuesToCheck[i])
								{
									_soldValuesToCheck.Insert(i, thisValue);
									break;
								}
							}
						}
					}
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Returns NotFound for an unknown id without logging; GetUnlockIdEnum is the logging variant.
	/// </summary>
	public Constants.UnlockId GetQuestIdFromMap(string id)
	{
		if (_mappedQuests.ContainsKey(id) == false)
		{
			return Constants.UnlockId.NotFound;	
		}
		else
		{
			return _mappedQuests[id];
		}
	}

	/// <summary>
	/// Returns the live map; changes made by callers affect every later lookup.
	/// </summary>
	public Dictionary<string, Constants.UnlockId> GetMappedQuests()
	{
		return _mappedQuests;
	}

	/// <summary>
	/// Outside Advanced mode, adds one payment event per _loanCurve entry. The third argument is
	/// the entry's 1-based position, 1 to 16. The amount is formatted with the current culture's
	/// digit grouping, so 16150 shows as 16,150 under an English culture.
	/// </summary>
	private void _DoLoanEvents()
	{
		int i = 0;
		string s = string.Empty;
		if(PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Advanced)
			foreach (int val in _loanCurve) {
			i++;
			s = "Payment of " + val.ToString("n0") + " due this day";
			_listEvents.Add(new PaymentEventStruct("payment_event", s, i, "payment_due", val));
		}
	}

	public List<EventStruct> GetCalendarEvents() {
		return _listEvents;
	}

	/// <summary>
	/// Always adds the six decoration contests. The three ending events are added only outside
	/// Advanced mode. The numbers in these calls are passed through to the event structs unchanged.
	/// </summary>
	public void _DoContestEvents()
	{
		_listEvents.Add(new DecorationEventStruct("decoration_event", "Valentine Decoration Contest", "Decorate your shop and get a high score to win a prize", 1, 13, 
			Constants.DecorationStyle.Cute, "decoration_valentine",5, "decorprize_pinktable"));
		
		_listEvents.Add(new DecorationEventStruct("decoration_event", "April Fool's Decoration Contest", "Decorate your shop and get a high score to win a prize", 3, 0, 
			Constants.DecorationStyle.Funny, "decoration_aprilfools",5, "decorprize_yellowtable"));
			
		_listEvents.Add(new DecorationEventStruct("decoration_event", "Annual Decoration Contest", "Decorate your shop and get a high score to win a prize", 4, 13, 
			Constants.DecorationStyle.Default, "decoration_default",5, "prize_medalpainting"));

		_listEvents.Add(new DecorationEventStruct("decoration_event", "Fireworks Decoration Contest", "Decorate your shop and get a high score to win a prize", 6, 3, 
			Constants.DecorationStyle.Cool, "decoration_fireworks",5, "decorprize_bluetable"));

		_listEvents.Add(new DecorationEventStruct("decoration_event", "Halloween Decoration Contest", "Decorate your shop and get a high score to win a prize", 10, 0, 
			Constants.DecorationStyle.Scary, "decoration_halloween",5, "decorprize_blacktable"));

		_listEvents.Add(new DecorationEventStruct("decoration_event", "Christmas Decoration Contest", "Decorate your shop and get a high score to win a prize", 11, 24, 
		                                          Constants.DecorationStyle.Festive, "decoration_christmas",5, "decorprize_greentable"));
			
		if(PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Advanced)
		{
			HelperGlobals.Instance.SendMessage("No ending events", Constants.DebugType.Message);
		}
		else
		{
			_listEvents.Add(new EndingEventStruct("ending_event", Constants.EventCategory.Ending, "Time for a Shop Review!", 27, 5));
			_listEvents.Add(new EndingEventStruct("ending_event", Constants.EventCategory.Ending, "Time for a Shop Review!", 27, 8));
			_listEvents.Add(new EndingEventStruct("ending_event", Constants.EventCategory.Ending, "Time for a Shop Review!", 27, 11));
		}
	}
	
	/// <summary>
	/// Appends to the same list GetCalendarEvents returns.
	/// </summary>
	public void AddToListOfEvents(EventStruct ev)
	{
		_listEvents.Add(ev);
	}

	/// <summary>
	/// For every fixture, checks that each effect and upgrade id it lists exists as a skill.
	/// Missing ones are shown through GuiGlobals as a message and do not stop loading.
	/// </summary>
	private void _DoFixtureSkillCheck()
	{
		foreach (KeyValuePair<string, FixtureData> pair in _dictFixtures) {
			List<string> listToCheck = pair.Value.GetEffectsAndUpgrades();
			foreach (string str in listToCheck) {
				if(instance.GetSkillData(str) == null)
				{
					GuiGlobals.Instance.ShowSimpleMessage(string.Format("There is no skill data for skill [ff0000]{0}[-]", str));
				}
			}
		}
	}

	/// <summary>
	/// For each quest reward of category Fixture or Dungeon, finds the target fixture or world. It
	/// logs a warning if the target is absent. If the target's unlock differs from the quest that
	/// rewards it, the unlock is overwritten with that quest's id, so the quest table decides.
	/// Other reward categories are not checked.
	/// </summary>
	private void _DoQuestRewardCheck()
	{
		foreach (KeyValuePair<Constants.UnlockId, UnlockData> pair in _dictQuests) {
			UnlockData q = pair.Value;
			for (int i = 0; i < q.GetRewardsList().Count; i++) {
				RewardData r = q.GetReward(i);
				
				switch(r.GetCategory())
				{
					case Constants.RewardCategory.Fixture:
						FixtureData thisFixture = instance.GetFixtureById(r.GetId());
						if(thisFixture == null)
						{
							HelperGlobals.Instance.SendMessage( string.Format("Quest {0} reward [{1}] information is wrong or does not exist.", pair.Key, q.GetRewardId()), Constants.DebugType.Warning );
						}
						else if(thisFixture.unlock != pair.Key)
						{
							HelperGlobals.Instance.SendMessage( string.Format("Quest {0} reward [{1}] does not match {2} [{3}] unlock. Changing unlock information for {4}.", pair.Key, q.GetRewardId(), r.GetCategory(), thisFixture.unlock, thisFixture.name), Constants.DebugType.Warning );
							thisFixture.unlock = pair.Key;
						}
						break;
					case Constants.RewardCategory.Dungeon:
						// Dungeon rewards are looked up in the worlds table, so their ids must be
						// world ids.
						WorldData WD = instance.GetWorldDataById(r.GetId());
						if(WD == null)
						{
							HelperGlobals.Instance.SendMessage( string.Format("Quest {0} reward [{1}] information is wrong or does not exist.", pair.Key, q.GetRewardId()), Constants.DebugType.Warning );
						}
						else if(WD.unlock != pair.Key)
						{
							HelperGlobals.Instance.SendMessage( string.Format("Quest {0} reward [{1}] does not match {2} [{3}] unlock. Changing unlock information for {4}.", pair.Key, q.GetRewardId(), r.GetCategory(), WD.unlock, WD.name), Constants.DebugType.Warning );
							WD.unlock = pair.Key;
						}
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Walks the class's affinity quests in load order and returns the first one that is not yet
	/// unlocked, matches the gender value, has a threshold no higher than value, and has an
	/// unlocked prerequisite. For example, value 12 with gender value 1 can return the _10 quest,
	/// because 10 is even and at most 12. Returns None if the class has no quests or nothing
	/// qualifies.
	/// </summary>
	public Constants.UnlockId FindAffinityQuestId(Constants.HeroClass heroClass, Constants.Gender gender, int value)
	{
		if(_dictAffinityQuests.ContainsKey(heroClass) != true)
		{
			return Constants.UnlockId.None;
		}
		
		List<AffinityData> listOfQuests = _dictAffinityQuests[heroClass];
		
		foreach (AffinityData ad in listOfQuests) {
			if(PlayerGlobals.Instance.IsQuestUnlocked(ad.QuestId))
			{
				// Affinity pt already given but not rewarded due to quesetion quest being expired (which you cannot complete)
			}
			else if(ad.Gender == gender)
			{
				// Gender is correct as well as affinity. AND make sure the previous mission is complete
				if(value >= ad.Affinity && PlayerGlobals.Instance.IsQuestUnlocked(ad.Prerequisite))
				{
					return ad.QuestId;
				}
			}
			
		}
		
		return Constants.UnlockId.None;
	}

	/// <summary>
	/// Returns the first quest, in load order, whose threshold is at most value and whose
	/// prerequisite is unlocked. With repeatable false it must not be unlocked yet; with true it
	/// must already be. Each successful call also adds one popularity point, so calling it twice
	/// for one check awards two.
	/// </summary>
	public AffinityData GetAffinityData(Constants.HeroClass heroClass, int value, bool repeatable = false)
	{
		if(_dictAffinityQuests.ContainsKey(heroClass) != true)
		{
			return null;
		}
		
		List<AffinityData> listOfQuests = _dictAffinityQuests[heroClass];
		
		foreach (AffinityData ad in listOfQuests) {
			if(value >= ad.Affinity && PlayerGlobals.Instance.IsQuestUnlocked(ad.Prerequisite) && PlayerGlobals.Instance.IsQuestUnlocked(ad.QuestId) == repeatable)
			{
				PlayerGlobals.Instance.AddPopularityPoints(1);
				return ad;
			}
			
		}
		
		return null;
	}

	/// <summary>
	/// Null or any casing of "none" maps to None. Known ids map through _mappedQuests. Anything
	/// else returns NotFound, with a warning unless the id contains "debug_poll".
	/// </summary>
	public Constants.UnlockId GetUnlockIdEnum(string id)
	{
		if(id == null || id.ToLower() == "none")
		{
			return Constants.UnlockId.None;
		}

		if(_mappedQuests.ContainsKey(id))
		{
			return _mappedQuests[id];
		}

		if(id.Contains("debug_poll") == false)
		{
			HelperGlobals.Instance.SendMessage("Cannot find enum mapping for quest id " + id, Constants.DebugType.Warning);
		}
		return Constants.UnlockId.NotFound;
	}

	public string GetParticleEffectStringId(Constants.ParticleEffect id)
	{
		if(_dictParticleEffects.ContainsKey(id))
		{
			return _dictParticleEffects[id];
		}

		HelperGlobals.Instance.SendMessage("Cannot find particle effect with id " + id.ToString(), Constants.DebugType.Warning);
		return null;
	}

	/// <summary>
	/// A null id returns false without touching the list.
	/// </summary>
	public bool IsCraftedItem(string equipId)
	{
		return equipId != null && _listEquipRecipes.Contains(equipId);
	}

	public Dictionary<Constants.UnlockId, UnlockData> GetQuests() { return _dictQuests; }

	public Dictionary<string, DecorationData> GetDecorations() { return _dictDecorations; }

	/// <summary>
	/// Builds a new list on each call, in dictionary enumeration order.
	/// </summary>
	public List<DecorationData> GetDecorations(Constants.DecorationCategory category)
	{
		List<DecorationData> retVal = new List<DecorationData>();
		foreach (KeyValuePair<string, DecorationData> pair in GetDecorations()) {
			if(pair.Value.Type == category)
			{
				retVal.Add(pair.Value);
			}
		}
		return retVal;
	}

	public Dictionary<string, ProductData> GetProducts() { return _dictProducts; }

	public Dictionary<string, WorldData> GetWorlds() { return _dictWorlds; }

	/// <summary>
	/// A fresh list of the world ids, so callers may change it without affecting the dictionary.
	/// </summary>
	public List<string> GetWorldNames() { return new List<string>(_dictWorlds.Keys); }

	public Dictionary<string, DungeonData> GetDungeons() { return _dictDungeons; }

	public WorldData GetWorldDataById(string id)
	{
		if(_dictWorlds.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictWorlds[id];
	}

	/// <summary>
	/// Indexes directly, so a current world id that was not loaded throws KeyNotFoundException.
	/// </summary>
	public WorldData GetCurrentWorldData()
	{
		return _dictWorlds[PlayerGlobals.Instance.GetCurrentWorld()];
	}

	/// <summary>
	/// Fallback order: the player's current dungeon if it was loaded, then the first dungeon of the
	/// current world, then "dungeon00".
	/// </summary>
	public DungeonData GetCurrentDungeonData()
	{
		string dungeonId = PlayerGlobals.Instance.GetCurrentDungeonId();
		if(dungeonId != null && _dictDungeons.ContainsKey(dungeonId))
		{
			return _dictDungeons[dungeonId];
		}

		WorldData world = GetCurrentWorldData();
		if(world.GetDungeons().Count > 0)
		{
			return _dictDungeons[world.GetFirstDungeon()];
		}
		return _dictDungeons["dungeon00"];
	}

	public List<string> GetTownList() { return new List<string>(_dictWorlds.Keys); }

	public Dictionary<string, FixtureData> GetFixtures() { return _dictFixtures; }

	public FixtureData GetFixtureById(string id)
	{
		if(_dictFixtures.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictFixtures[id];
	}

	/// <summary>
	/// Returns 0 for an unknown fixture id rather than failing.
	/// </summary>
	public int GetFixtureUpgradeCount(string id)
	{
		FixtureData f = GetFixtureById(id);
		if(f != null)
		{
			return f.GetUpgrades().Count;
		}
		return 0;
	}

	public EquipmentData GetEquipmentById(string id)
	{
		if(_dictEquipment.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictEquipment[id];
	}

	/// <summary>
	/// Copies the keys, then picks one uniformly with the exclusive-upper Random.Range.
	/// </summary>
	public EquipmentData GetRandomEquipment()
	{
		List<string> keys = new List<string>(_dictEquipment.Keys);
		return GetEquipmentById(keys[UnityEngine.Random.Range(0, keys.Count)]);
	}

	public string GetUnityTagString(Constants.UnityTag tag)
	{
		if(_tagDictionary.ContainsKey(tag) != true)
		{
			return null;
		}

		return _tagDictionary[tag];
	}

	/// <summary>
	/// Keyed by UnlockId, so only quests that survived the mapping in _AddQuestData are found.
	/// </summary>
	public UnlockData GetUnlockData(Constants.UnlockId id)
	{
		if(_dictQuests.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictQuests[id];
	}

	public ConversationData GetCoversationData(string id)
	{
		if(_dictConversations.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictConversations[id];
	}

	public SkillData GetSkillData(string id)
	{
		if(_dictSkills.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictSkills[id];
	}

	/// <summary>
	/// Reads .name straight from GetSkillData, so it expects an id that exists.
	/// </summary>
	public string GetSkillNameFromId(string id)
	{
		return GetSkillData(id).name;
	}

	public BadgeData GetBadgeDataById(string id)
	{
		if(_dictBadges.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictBadges[id];
	}

	/// <summary>
	/// A poll counts as used once PlayerGlobals reports its id as a seen tutorial; the result is
	/// total polls minus seen ones.
	/// </summary>
	public int GetPollsLeft()
	{
		int seenCount = 0;
		foreach (KeyValuePair<string, PollData> pair in _dictPolls) {
			if(PlayerGlobals.Instance.HasSeenTutorial(pair.Key))
			{
				seenCount++;
			}
		}
		return _dictPolls.Count - seenCount;
	}

	/// <summary>
	/// The id of the poll to ask: the first unseen one, as GetPollQuestion gives; null when none is left.
	/// </summary>
	public string GetPollQuestionId()
	{
		// Follows the same enumeration order as GetPollQuestion, so both return the same poll
		// while any is unseen.
		foreach (KeyValuePair<string, PollData> pair in _dictPolls) {
			if(PlayerGlobals.Instance.HasSeenTutorial(pair.Key) == false)
			{
				return pair.Key;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first unseen poll. When every poll has been seen, it logs an error and returns a
	/// random one, which has then been seen before. Returns null only when no polls are loaded.
	/// </summary>
	public PollData GetPollQuestion()
	{
		if(_dictPolls.Count <= 0)
		{
			return null;
		}

		foreach (KeyValuePair<string, PollData> pair in _dictPolls) {
			if(PlayerGlobals.Instance.HasSeenTutorial(pair.Key) == false)
			{
				return _dictPolls[pair.Key];
			}
		}

		HelperGlobals.Instance.SendMessage("Sending previously completed Poll question", Constants.DebugType.Error);
		return _GetRandomPoll();
	}

	protected PollData _GetRandomPoll()
	{
		if(_dictPolls.Count <= 0)
		{
			return null;
		}

		List<string> keys = new List<string>(_dictPolls.Keys);
		return _dictPolls[keys[UnityEngine.Random.Range(0, keys.Count)]];
	}

	public PollData GetPollDataById(string id)
	{
		if(_dictPolls.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictPolls[id];
	}

	public List<string> GetAffinityMissionIds() { return _listAffinityMissions; }

	/// <summary>
	/// Uniform pick over affinity mission ids; null when there are none.
	/// </summary>
	public string GetRandomAffinityMissionId()
	{
		if(_listAffinityMissions.Count <= 0)
		{
			return null;
		}

		return _listAffinityMissions[UnityEngine.Random.Range(0, _listAffinityMissions.Count)];
	}

	public MissionData GetRandomAffinityMissionData()
	{
		if(_listAffinityMissions.Count <= 0)
		{
			return null;
		}

		return GetMissionById(GetRandomAffinityMissionId());
	}

	public MissionData GetMissionById(string id)
	{
		if(_dictMissions.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictMissions[id];
	}

	/// <summary>
	/// Returns the live list, or null for a character with no non-affinity missions.
	/// </summary>
	public List<string> GetMissionsByChar(string charId)
	{
		if(_dictMissionsByChar.ContainsKey(charId) != true)
		{
			return null;
		}

		return _dictMissionsByChar[charId];
	}

	/// <summary>
	/// True when the character has any missions at all, whether or not they are unlocked.
	/// </summary>
	public bool HasAvailableQuest(string charId)
	{
		return _dictMissionsByChar.ContainsKey(charId);
	}

	/// <summary>
	/// Draws ids at random from the list CopyList returns, removing each one whose unlock is not
	/// satisfied, until an unlocked one turns up or the list is empty. For example, with three
	/// missions of which one is unlocked, at most three draws find it. Returns null when none is
	/// unlocked.
	/// </summary>
	public string GetRandomMissionByChar(string charId)
	{
		if(_dictMissionsByChar.ContainsKey(charId) != true)
		{
			return null;
		}

		// Removals happen on the list CopyList returns, not on the stored per-character list.
		List<string> candidates = HelperGlobals.Instance.CopyList<string>(_dictMissionsByChar[charId], 1);
		string retVal = null;
		while(retVal == null && candidates.Count > 0)
		{
			retVal = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			MissionData mission = GetMissionById(retVal);
			if(PlayerGlobals.Instance.IsQuestUnlocked(mission.unlock) == false)
			{
				candidates.Remove(retVal);
				retVal = null;
			}
		}
		return retVal;
	}

	/// <summary>
	/// Returns null when no unlocked mission exists for the character.
	/// </summary>
	public MissionData GetRandomMissionDataByChar(string charId)
	{
		string missionId = GetRandomMissionByChar(charId);
		if(missionId == null)
		{
			return null;
		}

		return _dictMissions[missionId];
	}

	/// <summary>
	/// Uses the same per-character candidate list and unlock filter as GetRandomMissionByChar; the
	/// argument is a character id.
	/// </summary>
	public string GetRandomMissionByType(string charId)
	{
		if(_dictMissionsByChar.ContainsKey(charId) != true)
		{
			return null;
		}

		List<string> candidates = HelperGlobals.Instance.CopyList<string>(_dictMissionsByChar[charId], 1);
		string retVal = null;
		while(retVal == null && candidates.Count > 0)
		{
			retVal = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			MissionData mission = GetMissionById(retVal);
			if(PlayerGlobals.Instance.IsQuestUnlocked(mission.unlock) == false)
			{
				candidates.Remove(retVal);
				retVal = null;
			}
		}
		return retVal;
	}

	public RewardData GetRewardData(string id)
	{
		if(_dictRewards.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictRewards[id];
	}

	/// <summary>
	/// Gathers every reward whose character limit is at or below level. For example, with limits 0,
	/// 2 and 5 and level 3, the rewards for 0 and 2 are returned. Returns null rather than an empty
	/// list when nothing matches.
	/// </summary>
	public List<string> GetRewardDataList(int level)
	{
		List<string> retVal = new List<string>();
		foreach (KeyValuePair<int, List<string>> pair in _dictRewardByLevel) {
			if(pair.Key <= level)
			{
				retVal.AddRange(pair.Value);
			}
		}

		if(retVal.Count < 1)
		{
			return null;
		}
		return retVal;
	}

	/// <summary>
	/// Counts only rewards filed under exactly this level, unlike the cumulative GetRewardDataList.
	/// </summary>
	public int GetRewardTypeCount(int level)
	{
		if(_dictRewardByLevel.ContainsKey(level) != true)
		{
			return 0;
		}

		return _dictRewardByLevel[level].Count;
	}

	public RecipeData GetRecipeData(string id)
	{
		if(_dictRecipes.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictRecipes[id];
	}

	public DecorationData GetDecorationData(string id)
	{
		// A null id is logged as an error and returns null; an unknown id returns null without a
		// message.
		if(id == null)
		{
			HelperGlobals.Instance.SendMessage("Decoration id " + id + " does not exist", Constants.DebugType.Error);
			return null;
		}

		if(_dictDecorations.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictDecorations[id];
	}

	/// <summary>
	/// Removes a trailing F or M that follows an underscore, leaving the underscore, then looks the
	/// sprite up. For example, "abc_M" becomes "abc_" and "abc_U" stays as it is. An unknown sprite
	/// logs an error and returns "Self_Clothing_U_00".
	/// </summary>
	public string FindOutfitIdBySprite(string sprite)
	{
		string baseSprite = sprite;
		if(baseSprite[baseSprite.Length - 2] == '_')
		{
			if(baseSprite[baseSprite.Length - 1] == 'F' || baseSprite[baseSprite.Length - 1] == 'M')
			{
				baseSprite = baseSprite.Remove(baseSprite.Length - 1);
			}
		}

		if(_dictOutfitSpriteToId.ContainsKey(baseSprite))
		{
			return _dictOutfitSpriteToId[baseSprite];
		}

		HelperGlobals.Instance.SendMessage(sprite + " outfit does not exist", Constants.DebugType.Error);
		return "Self_Clothing_U_00";
	}

	/// <summary>
	/// Makes up to 10 random draws from the boutique list, returning the first one whose unlock
	/// quest is done. If none of the draws is unlocked it returns null, even if an unlocked outfit
	/// exists.
	/// </summary>
	public string GetRandomBoutiqueId()
	{
		int tries = 0;
		string retVal = null;
		do
		{
			retVal = _listBoutiqueDecorations[UnityEngine.Random.Range(0, _listBoutiqueDecorations.Count)];
			if(PlayerGlobals.Instance.IsQuestUnlocked(GetDecorationData(retVal).unlock))
			{
				return retVal;
			}
			retVal = null;
			tries++;
		} while (retVal == null && tries < 10);

		return retVal;
	}

	public List<string> GetAllTheOutfits() { return _listBoutiqueDecorations; }

	/// <summary>
	/// Makes up to 10 random draws from the restaurant list. A seed of rarity 3 or more drawn while
	/// the world level is below 6 returns PlayerGlobals' random gift instead, without checking its
	/// unlock. Otherwise the first unlocked draw is returned, or null after 10 misses.
	/// </summary>
	public string GetRandomRestaurantId()
	{
		int tries = 0;
		string retVal = null;
		do
		{
			retVal = _listRestaurantEquipment[UnityEngine.Random.Range(0, _listRestaurantEquipment.Count)];
			EquipmentData equip = GetEquipmentById(retVal);
			if(equip.secondary_category == "seed" && equip.rarity >= 3 && GuiGlobals.Instance.GetCurrentWorldLevel() < 6)
			{
				return PlayerGlobals.Instance.GetRandomGiftForClickable();
			}
			if(PlayerGlobals.Instance.IsQuestUnlocked(equip.unlock))
			{
				return retVal;
			}
			retVal = null;
			tries++;
		} while (retVal == null && tries < 10);

		return retVal;
	}

	public ProductData GetProductData(string id)
	{
		if(_dictProducts.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictProducts[id];
	}

	public DungeonData GetDungeonDataById(string id)
	{
		if(_dictDungeons.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictDungeons[id];
	}

	public PetData GetPetDataById(string id)
	{
		if(_dictPets.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictPets[id];
	}

	public EnemyData GetEnemyDataById(string id)
	{
		if(_dictEnemies.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictEnemies[id];
	}
	
	/// <summary>
	/// Adding the same id several times raises its chance in GetRandomCharacterId in proportion to
	/// the number of copies.
	/// </summary>
	public void ForceAddToKeyList(string newClass, int times = 1)
	{
		for (int i = 0; i < times; i++) {
			_keyList.Add(newClass);
		}
	}

	/// <summary>
	/// Picks a visiting character from _keyList. Each draw is checked against unlocks and world
	/// rules, and rejected ids are removed from the pool and drawn again. The roll made first
	/// decides whether the chosen id is removed too. When the pool falls to one entry or none, it
	/// is rebuilt from the unlocked classes plus any character_rate skill weights. Returns
	/// "warrior00" if no id survived.
	/// </summary>
	public string GetRandomCharacterId()
	{	
		// Drawn once, before the loop; values below 75 (75 of 100) later remove the chosen id from
		// the pool, so the other 25% of picks stay in it and can repeat.
		int currRand = UnityEngine.Random.Range (0, 100);

		string retVal = null;
		
		do 
		{
			retVal = _keyList [UnityEngine.Random.Range (0, _keyList.Count)];
			if(PlayerGlobals.Instance.IsCharacterUnlocked(retVal) == false)
			{
				_keyList.Remove(retVal);
				retVal = null;
				continue;
			}
			else
			{
				// These two ids only count while the bulk bin is on.
				if(retVal == "plebian00" || retVal == "plebian01")
				{
					if(PlayerGlobals.Instance.IsBulkBinOn() == false)
					{
						_keyList.Remove(retVal);
						retVal = null;
						continue;
					}
				}

				// This id is never returned; each copy drawn is removed from the pool.
				if(retVal == "pollster00")
				{
					_keyList.Remove(retVal);
					retVal = null;
					continue;
				}
				else if(retVal == "noble00" || retVal == "noble01" 
				        && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_M)
				        && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_F)
				        && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Try_Decoration_Contest))
				{
					if(UnityEngine.Random.Range(0, 100) < 40)
					{
						_keyList.Remove(retVal);
						retVal = null;
						continue;
					}
				}
				else if(retVal == "king00" || retVal == "queen00")
				{
					if(PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Advanced && retVal == "queen00"
					   || UnityEngine.Random.Range(0, 100) < 40)
					{
						_keyList.Remove(retVal);
						retVal = null;
						continue;
					}
				}
				else if(PlayerGlobals.Instance.IsCharacterInWorld(retVal) == false)
				{
					_keyList.Remove(retVal);
					retVal = null;
					continue;
				}
			}
			
		} while (retVal == null && _keyList.Count > 0);
		
		if(currRand < 75) _keyList.Remove(retVal);
		
		// The pool is rebuilt only here, so ids removed above stay out until it runs down to one
		// entry or none.
		if(_keyList.Count <= 1)
		{
			_keyList.Clear();
			_keyList = HelperGlobals.Instance.CopyList<string>(PlayerGlobals.Instance.GetUnlockedClasses(), 1);
			_CheckCharacterRateSkillsAndUpdate(_keyList);
		}

		if(retVal == null)
		{
			HelperGlobals.Instance.SendMessage("Really Bad Bug (RBB) - NULL GET RANDOM CHARACTER ID!!! GetRandomCharacterId() _keylist.Count: " + _keyList.Count, Constants.DebugType.Message);
			return "warrior00";
		}
		else return retVal;
	}

	/// <summary>
	/// Runs only once the world has started. For each current world buff whose skill has category
	/// "character_rate", every key of that skill's variable pairs is added once per unit of the
	/// buff's value. For example, a buff value of 2 with keys a and b adds a, a, b, b to the list.
	/// </summary>
	public void _CheckCharacterRateSkillsAndUpdate(List<string> listToUpdate)
	{
		if(GuiGlobals.Instance.IsWorldStarted() == false) return;
		Dictionary<string, int> _buffList = GuiGlobals.Instance.GetCurrentWorldBuffs();
		SkillData thisSD;
		foreach (KeyValuePair<string, int> pair in _buffList) {
			thisSD = instance.GetSkillData(pair.Key);
			if(thisSD != null && thisSD.category == "character_rate")
			{
				foreach (KeyValuePair<string, int> thisPair in thisSD.GetVariablePairs()) {

					for (int i = 0; i < pair.Value; i++) {
						listToUpdate.Add(thisPair.Key);
					}
				}
			}
		}
	}

	public string GetFaceSpriteById(string id)
	{
		if(_dictCharacters.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictCharacters [id].face_sprite;
	}

	public CharacterData GetCharacterDataById(string id)
	{
		if(_dictCharacters.ContainsKey(id) != true)
		{
			return null;
		}
		
		return _dictCharacters [id];
	}

	public Dictionary<string, CharacterData> GetCharacters()
	{
		return _dictCharacters;
	}

	public string FindCharacterbyGenderClass(Constants.Gender gender, Constants.HeroClass classType)
	{
		// Returns the first id, in dictionary order, whose class and gender both match; null if
		// none does.
		foreach (KeyValuePair<string, CharacterData> pair in _dictCharacters) {
			CharacterData thisPair = pair.Value;
			if(thisPair.hero_class == classType && thisPair.gender == gender)
			{
				return pair.Key;
			}
		}

		return null;
	}
	
	//
	// Animator Data
	//
	
	public AnimatorData GetAnimatorDataById(string id)
	{
		// Logs when the dictionary has not been created yet; that happens when Init has not run.
		if (_dictAnimators == null) {
			Debug.Log("_dictAnimators is null");	
		}

		if(_dictAnimators.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictAnimators[id];
	}

	//
	// Consume Power
	//

	public ConsumePower GetConsumePowerById(string id)
	{
		// A null id returns null before the dictionary lookup, where a null key would throw.
		if(id == null) return null;
		
		if(_dictConsumePower.ContainsKey(id) != true)
		{
			return null;
		}

		return _dictConsumePower [id];
	}

	public string GetRandomTipString()
	{
		return _listTips[UnityEngine.Random.Range(0, _listTips.Count)];
	}

	public string GetRandomDecidingString()
	{
		return _listDeciding[UnityEngine.Random.Range(0, _listDeciding.Count)];
	}

	public string GetRandomDecideNoString()
	{
		return _listDecideNo[UnityEngine.Random.Range(0, _listDecideNo.Count)];
	}

	public string GetRandomDecideYesString()
	{
		return _listDecideYes[UnityEngine.Random.Range(0, _listDecideYes.Count)];
	}

	public string GetRandomSodNoString()
	{
		return _poorSodsNoBuy[UnityEngine.Random.Range(0, _poorSodsNoBuy.Count)];
	}

	public string GetRandomSodYesString()
	{
		return _poorSodsYesBuy[UnityEngine.Random.Range(0, _poorSodsYesBuy.Count)];
	}

	public string GetRandomSodDecideString()
	{
		return _poorSodsDecide[UnityEngine.Random.Range(0, _poorSodsDecide.Count)];
	}

	public string GetRandomPokeString(bool b = true)
	{
		// With b false, always the first entry; otherwise a uniform pick from index 1 to the end.
		if(b == false) return _listPoke[0];
		return _listPoke[UnityEngine.Random.Range(1, _listPoke.Count)];
	}

	public string GetRandomNoStockString()
	{
		return _listNoStock[UnityEngine.Random.Range(0, _listNoStock.Count)];
	}

	public string GetRandomOutOfStockString()
	{
		return _listOutOfStock[UnityEngine.Random.Range(0, _listOutOfStock.Count)];
	}

	public string GetRandomHeroThoughtString()
	{
		return _listHeroThoughts[UnityEngine.Random.Range (0, _listHeroThoughts.Count)];
	}

	/// <summary>
	/// Returns the size of the thought list, not a random value.
	/// </summary>
	public int GetRandomHeroThoughtCount()
	{
		return _listHeroThoughts.Count;
	}

	public string GetRandomPollsterThoughtString()
	{
		return _listPollsterThoughts[UnityEngine.Random.Range (0, _listPollsterThoughts.Count)];
	}
	
	public string GetRandomHeroResponseString()
	{
		return _listHeroResponses[UnityEngine.Random.Range (0, _listHeroResponses.Count)];
	}
	
	public List<string> GetAwkwardBanter()
	{
		// The random number is used as the dictionary key, which relies on the keys being 0 to
		// Count-1.
		return _listBanterino[UnityEngine.Random.Range(0, _listBanterino.Count)];
	}
	
	public List<string> GetNonAwkwardBanter()
	{
		return _listBanterinoNonAwk[UnityEngine.Random.Range(0, _listBanterinoNonAwk.Count)];
	}

	public string GetRandomReviewString(int nLevel = 1)
	{
		// Level 1 is the default, so any nLevel outside 1 to 5 (for example 0 or 7) reads from the
		// level-1 list.
		List<string> thisList = _listReviews[1];
		if(_listReviews.ContainsKey(nLevel))
		{
			thisList = _listReviews[nLevel];
		}
		return thisList[UnityEngine.Random.Range(0, thisList.Count)];
	}

	public string GetRandomClickableId()
	{
		return _listClickableIds[UnityEngine.Random.Range(0, _listClickableIds.Count)];
	}

	public string GetRandomEventKeyId()
	{
		return _listEventKeys[UnityEngine.Random.Range(0, _listEventKeys.Count)];
	}

	public BoostStruct CreateBoostUpgradeFromLevel(string id, int currLevel)
	{
		// Levels are 1-based: currLevel 1 reads upgrade index 0. The boost is built with level 1
		// and timeRemaining -1. Returns null for an unknown fixture.
		int i = currLevel-1;
		FixtureData f = instance.GetFixtureById(id);
		if(f != null)
		{
			return _CreateNewBoostStruct(f.GetUpgrades()[i], -1);
		}
		return null;
	}

	public BoostStruct _CreateNewBoostStruct(string id, float timeRem)
	{
		// Always sets level 1, whatever the caller's level.
		return new BoostStruct{id = id, level = 1, timeRemaining = timeRem};
	}


	// Exp Data
	public List<int> GetExperienceCurve() { return _expCurve; }
	public int GetExperienceCurveAtLevel(int level)
	{
		// Converts the 1-based level to an index: level 5 reads index 4, which is 40. Levels 0 and
		// below, or above 35, return 0.
		level--;
		if(level < 0 || level > _expCurve.Count-1)
		{
			return 0;
		}
		return _expCurve[level];
	}

	// Training Cost
	public int GetTrainingCost(int level)
	{
		// Levels at or beyond the table use the last cost, so level 40 costs 50000. In Easy mode
		// only costs of 1000 or more are halved and rounded, so level 29 costs 25000 while level 2
		// stays 350.
		if(level >= _expTrainingCost.Count)
		{
			level = _expTrainingCost.Count-1;
		}
		if(_expTrainingCost[level] >= 1000 && PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
		{
			return Mathf.RoundToInt(_expTrainingCost[level] / 2f);
		}
		return _expTrainingCost[level];
	}

	// Student Loan
	public int GetStudentLoan()
	{
		// Sums the loan curve to 100000; Easy mode halves this to 50000 by integer division.
		int curr = 0;
		foreach (int i in _loanCurve) {
			curr += i;
		}
		if(PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy) return curr/2;
		return curr;
	}

	public int GetDisplayWeekLoan()
	{
		// Uses the current week as the index into the loan curve, or the next week when
		// GetGameTime().Day is 6. The index has to fall within the curve's 16 entries.
		int WeekCntr = PlayerGlobals.Instance.GetCurrentWeek();
		int WeekAhead = WeekCntr + 1;
		int WeekToUse = WeekCntr;
		if(PlayerGlobals.Instance.GetGameTime().Day == 6)
		{
			WeekToUse = WeekAhead;
		}
		return GetLoanCurve()[WeekToUse];
	}

	public List<int> GetLoanCurve() { return _loanCurve; }

	public string GetBadgeDescription(Constants.Badge badgeType)
	{
		// An unknown badge type shows the Adventurer text rather than failing.
		if(_badgeDescription.ContainsKey(badgeType) != true) return _badgeDescription[Constants.Badge.Adventurer];
		return _badgeDescription[badgeType];
	}

	public int[,] GetBagType(string id)
	{
		// Returns the stored array itself, or null for an unknown bag id, so changes made by a
		// caller alter the loaded layout.
		int[,] retVal = null;
		if(_dictBags.ContainsKey(id))
		{
			retVal =  _dictBags[id].m_BagValues;
		}
		return retVal;
	}

	public BagData GetBagData(string id)
	{
		// Returns null for an unknown bag id; otherwise the stored BagData object.
		BagData retVal = null;
		if(_dictBags.ContainsKey(id))
		{
			retVal =  _dictBags[id];
		}
		return retVal;
	}

}
