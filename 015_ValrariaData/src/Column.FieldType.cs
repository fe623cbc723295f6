/*
 * Turns a field name, a numeric field id, a user-defined id and an entity type into a reference
 * string, and records each reference it builds in one of two lists held on the Column.
 * ResolveFieldType chooses the branch, IsFieldName compares the name against strings fetched from
 * StringLookup.coe by key, and AddBasicFieldReference and AddUdfReference build the text and
 * append it to m_pBasicFieldList or m_pUdfList. These two lists are the only fields the code here
 * writes. Every path returns after at most one append, so each resolving call adds one entry in
 * call order. Many name keys appear under several types, so the same name can give different
 * references depending on entityType.
 */
using System;
using System.Linq;

namespace Valraria.Data
{
    public partial class Column : MxAbObject
    {
        /// <summary>
        /// Maps fieldName to a column reference for record type entityType. The checks run in a
        /// fixed order: out-of-range type, then a positive udfId, then the type-4 names tied to
        /// fieldId 16385, then the names shared by types 0 to 2, then the block for the type
        /// itself. Within a block the first matching name wins, so reordering checks changes which
        /// column a name resolves to. Results from AddBasicFieldReference, AddUdfReference or the
        /// type-1 prefix path are recorded. Results returned straight from StringLookup.coe,
        /// including every fallback, leave both lists unchanged.
        /// </summary>
        internal string ResolveFieldType(string fieldName, int fieldId, int udfId, int entityType)
        {
            // The unsigned cast puts negative values into the same test. For example, -1 becomes
            // 4294967295 and is rejected along with 10 and above, so only types 0 to 9 continue.
            // This path returns an empty string rather than a lookup fallback, and nothing is
            // recorded.
            if ((uint)entityType > 9u)
            {
                // Every other return is built from StringLookup.coe, either directly or through
                // FormatPair or AddUdfReference. fieldName, fieldId and udfId are not read on this
                // path, so a null fieldName passes without error when the type is out of range.
                return "";
            }
            // A positive udfId takes precedence over fieldName and fieldId for every type in
            // range. It is recorded as a user-defined reference, and fieldName is not read on this
            // path. Zero or negative ids go on to name matching.
            if (udfId > 0)
            {
                // No name comparison has run yet, so a null fieldName is harmless here too. For
                // example, entityType 3 with udfId 12 returns AddUdfReference(12) even if
                // fieldName matches a type-3 entry such as 2801, because the name is never
                // consulted.
                return AddUdfReference(udfId);
            }
            // These four names get fixed strings only for type 4 with fieldId 16385, and they are
            // checked before the general type-4 names. Nothing is recorded. With any other fieldId
            // the same names continue to the checks below.
            if (entityType == 4 && fieldId == 16385)
            {
                // If none of the four names match, control leaves this block. Since entityType is
                // 4, the shared block and the type 1, 2, 3, 9 and 5 blocks are all skipped, and
                // the type-4 list is searched from its first name.
                if (IsFieldName(fieldName, 53527))
                {
                    // These fixed-string returns bypass FormatPair, so their text is exactly the
                    // lookup string for the key, unlike the table-and-field pairs built by
                    // AddBasicFieldReference.
                    return StringLookup.coe(53536);
                }
                if (IsFieldName(fieldName, 53546))
                {
                    return StringLookup.coe(53555);
                }
                if (IsFieldName(fieldName, 53565))
                {
                    return StringLookup.coe(53446);
                }
                if (IsFieldName(fieldName, 53456))
                {
                    return StringLookup.coe(53465);
                }
            }
            // For types 1 and 2, every match in this shared block also needs IsColumnKind(fieldId), while
            // type 0 never calls IsColumnKind. A false result does not reject the name. It falls through to
            // the type's own block, which may map it elsewhere: for type 1, name key 2801 gives
            // (23525, 31611) here but (55022, 11438) further down. Because && short-circuits, IsColumnKind
            // runs only after a name has matched.
            bool checkAccess = 1 == entityType || 2 == entityType;
            // These names are shared by types 0, 1 and 2, all on table key 23525. Type 0 has no
            // block of its own, so a type-0 name that misses here ends at the same fallback as
            // types 6 to 8.
            if (0 == entityType || 1 == entityType || 2 == entityType)
            {
                // This name is checked without IsColumnKind and returns a fixed string without recording
                // anything. It therefore resolves the same way for any fieldId.
                if (IsFieldName(fieldName, 53475))
                {
                    return StringLookup.coe(53483);
                }
                // 17532 is the first name with the access condition. For type 0, !checkAccess is
                // true, so the match alone decides. For type 1 with IsColumnKind false, 17532 has
                // no entry in the type-1 block and goes on to the prefix test at the end of that
                // block.
                if (IsFieldName(fieldName, 17532) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // Name 55189 further down also gives (23525, 31529), and type 4 reaches it
                    // through 17532 without any access check. The same text can therefore enter
                    // the basic list from three different routes.
                    return AddBasicFieldReference(23525, 31529);
                }
                if (IsFieldName(fieldName, 53495) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // Traced for type 2 with IsColumnKind false: 53495 matches here, but the &&
                    // fails and the block continues. The type-2 block then finds 53495 and returns
                    // (54652, 5127), the same reference that 15228 gives there.
                    return AddBasicFieldReference(23525, 27965);
                }
                if (IsFieldName(fieldName, 15326) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 27872);
                }
                if (IsFieldName(fieldName, 53377) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // The field keys in this run, from 24284 through 26127, are also reached under
                    // type 4 through different name keys. For example, 24205 is reached by name
                    // 59938 there and by 53385 here, both on table key 23525, so a change to one
                    // mapping leaves the other as it was.
                    return AddBasicFieldReference(23525, 24284);
                }
                if (IsFieldName(fieldName, 53385) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24205);
                }
                if (IsFieldName(fieldName, 53393) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24254);
                }
                if (IsFieldName(fieldName, 53401) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24175);
                }
                if (IsFieldName(fieldName, 53409) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24309);
                }
                if (IsFieldName(fieldName, 53427) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24230);
                }
                if (IsFieldName(fieldName, 53317) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24151);
                }
                if (IsFieldName(fieldName, 53335) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24072);
                }
                if (IsFieldName(fieldName, 53353) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24671);
                }
                if (IsFieldName(fieldName, 53366) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24620);
                }
                if (IsFieldName(fieldName, 53251) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 26617);
                }
                if (IsFieldName(fieldName, 53264) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 26438);
                }
                if (IsFieldName(fieldName, 53277) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 26329);
                }
                if (IsFieldName(fieldName, 53290) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 26292);
                }
                if (IsFieldName(fieldName, 53303) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 26127);
                }
                if (IsFieldName(fieldName, 55236) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // For type 1 or 2 with IsColumnKind false, 55236 is matched again in that
                    // type's own block. There it keeps field key 26080 but takes the type's table
                    // key in place of 23525. The same holds for 55253, 25896 and 55276 below: each
                    // appears in this block and again in the type-1 and type-2 blocks.
                    return AddBasicFieldReference(23525, 26080);
                }
                if (IsFieldName(fieldName, 55253) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 25930);
                }
                // Some name keys lead to the same column. For example, 25896 and 55265 both give
                // (23525, 25896), so removing one check drops only that alias.
                if (IsFieldName(fieldName, 25896) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 25896);
                }
                if (IsFieldName(fieldName, 55265) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 25896);
                }
                if (IsFieldName(fieldName, 55276) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 25826);
                }
                if (IsFieldName(fieldName, 55290) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // Name keys 55290 and 22913 both resolve to (23525, 31735). Likewise 15015 and
                    // 55226 share (23525, 32485). Each alias is tested separately, so removing
                    // either check drops only that name.
                    return AddBasicFieldReference(23525, 31735);
                }
                if (IsFieldName(fieldName, 24388) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24388);
                }
                if (IsFieldName(fieldName, 24399) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24399);
                }
                if (IsFieldName(fieldName, 9268) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // Type 4 reaches this same reference, (23525, 24423), through name 60048. It
                    // reaches 24323, 24356, 24379 and 24259 below through 60057, 59798, 59807 and
                    // 59983.
                    return AddBasicFieldReference(23525, 24423);
                }
                if (IsFieldName(fieldName, 15299) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24323);
                }
                if (IsFieldName(fieldName, 24336) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24336);
                }
                if (IsFieldName(fieldName, 14931) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24356);
                }
                if (IsFieldName(fieldName, 55174) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24379);
                }
                if (IsFieldName(fieldName, 24259) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24259);
                }
                if (IsFieldName(fieldName, 24462) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24462);
                }
                if (IsFieldName(fieldName, 15190) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24478);
                }
                if (IsFieldName(fieldName, 24488) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 31107);
                }
                if (IsFieldName(fieldName, 15143) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24575);
                }
                if (IsFieldName(fieldName, 55183) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24496);
                }
                if (IsFieldName(fieldName, 24505) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 24505);
                }
                if (IsFieldName(fieldName, 15015) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 32485);
                }
                if (IsFieldName(fieldName, 2801) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 31611);
                }
                if (IsFieldName(fieldName, 55189) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 31529);
                }
                if (IsFieldName(fieldName, 8232) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // Type-4 name 60037 produces this same reference, (23525, 25653), with no
                    // IsColumnKind condition.
                    return AddBasicFieldReference(23525, 25653);
                }
                if (IsFieldName(fieldName, 1808) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 55194);
                }
                if (IsFieldName(fieldName, 55203) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 55215);
                }
                if (IsFieldName(fieldName, 22913) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 31735);
                }
                if (IsFieldName(fieldName, 55226) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 32485);
                }
                if (IsFieldName(fieldName, 55108) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // Type-4 names 59911 and 59780 resolve to (23525, 25757) and (23525, 25683),
                    // the references given here by 55108 and 55117.
                    return AddBasicFieldReference(23525, 25757);
                }
                if (IsFieldName(fieldName, 55117) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 25683);
                }
                if (IsFieldName(fieldName, 51175) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 32434);
                }
                if (IsFieldName(fieldName, 55129) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 30946);
                }
                if (IsFieldName(fieldName, 55142) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    return AddBasicFieldReference(23525, 30888);
                }
                if (IsFieldName(fieldName, 55159) && (!checkAccess || IsColumnKind(fieldId)))
                {
                    // No fallback is returned inside the shared block, so a miss here always
                    // continues onward. Adding a return at this point would stop types 1 and 2
                    // from ever reaching their own names, and would change type 0's fallback.
                    return AddBasicFieldReference(23525, 55042);
                }
            }
            // The type-1 block mostly uses table key 55022. It is reached only when the shared
            // block found no match or IsColumnKind returned false.
            if (1 == entityType)
            {
                // These four names map to fixed user-defined ids even though udfId was not
                // positive. They are recorded in the UDF list, not the basic list.
                if (IsFieldName(fieldName, 55052))
                {
                    // These ids are constants, not the caller's udfId. Names 10093 and 4687 map to
                    // 60028 and 60025 under type 3 as well. Type 2 reaches the same two ids
                    // through names 54641 and 54646.
                    return AddUdfReference(60045);
                }
                if (IsFieldName(fieldName, 55070))
                {
                    return AddUdfReference(60044);
                }
                if (IsFieldName(fieldName, 10093))
                {
                    return AddUdfReference(60028);
                }
                if (IsFieldName(fieldName, 4687))
                {
                    return AddUdfReference(60025);
                }
                // These names return fixed strings, and nothing is recorded.
                if (IsFieldName(fieldName, 55082))
                {
                    return StringLookup.coe(55091);
                }
                if (IsFieldName(fieldName, 54976))
                {
                    return StringLookup.coe(54988);
                }
                if (IsFieldName(fieldName, 14045))
                {
                    return StringLookup.coe(55004);
                }
                if (IsFieldName(fieldName, 55015))
                {
                    // Names 55015 and 15228 both give (55022, 15755). Name 15228 gives field key
                    // 5127 under type 2 and 54488 under type 3, so the same name lands on a
                    // different field for each type.
                    return AddBasicFieldReference(55022, 15755);
                }
                if (IsFieldName(fieldName, 15228))
                {
                    return AddBasicFieldReference(55022, 15755);
                }
                if (IsFieldName(fieldName, 2801))
                {
                    return AddBasicFieldReference(55022, 11438);
                }
                if (IsFieldName(fieldName, 14284))
                {
                    return AddBasicFieldReference(55022, 15622);
                }
                if (IsFieldName(fieldName, 55024))
                {
                    return AddBasicFieldReference(55022, 51969);
                }
                if (IsFieldName(fieldName, 52880))
                {
                    return AddBasicFieldReference(55022, 15660);
                }
                if (IsFieldName(fieldName, 15567))
                {
                    return AddBasicFieldReference(55022, 15567);
                }
                if (IsFieldName(fieldName, 15504))
                {
                    return AddBasicFieldReference(55022, 15504);
                }
                if (IsFieldName(fieldName, 27932))
                {
                    return AddBasicFieldReference(55022, 15504);
                }
                if (IsFieldName(fieldName, 25896))
                {
                    return AddBasicFieldReference(55022, 25896);
                }
                if (IsFieldName(fieldName, 55276))
                {
                    return AddBasicFieldReference(55022, 25826);
                }
                if (IsFieldName(fieldName, 53153))
                {
                    return AddBasicFieldReference(55022, 13261);
                }
                // Name 5266 maps to field key 8564 under types 1, 2 and 3, each with its own table
                // key: 55022, 54652 and 23455.
                if (IsFieldName(fieldName, 5266))
                {
                    return AddBasicFieldReference(55022, 8564);
                }
                if (IsFieldName(fieldName, 11862))
                {
                    return AddBasicFieldReference(55022, 11618);
                }
                // 11862, 54914 and 54932 all resolve to (55022, 11618).
                if (IsFieldName(fieldName, 54914))
                {
                    return AddBasicFieldReference(55022, 11618);
                }
                if (IsFieldName(fieldName, 54932))
                {
                    return AddBasicFieldReference(55022, 11618);
                }
                if (IsFieldName(fieldName, 13088))
                {
                    // Name 13088 is its own field key here, but under type 3 it maps to 54512. The
                    // type-1 and type-3 lists therefore differ even where their name keys overlap.
                    return AddBasicFieldReference(55022, 13088);
                }
                if (IsFieldName(fieldName, 52983))
                {
                    return AddBasicFieldReference(55022, 13021);
                }
                if (IsFieldName(fieldName, 54950))
                {
                    return AddBasicFieldReference(55022, 54965);
                }
                if (IsFieldName(fieldName, 54851))
                {
                    return AddBasicFieldReference(55022, 54870);
                }
                if (IsFieldName(fieldName, 52869))
                {
                    return AddBasicFieldReference(55022, 2730);
                }
                if (IsFieldName(fieldName, 53142))
                {
                    return AddBasicFieldReference(55022, 12569);
                }
                if (IsFieldName(fieldName, 52962))
                {
                    return AddBasicFieldReference(55022, 12645);
                }
                if (IsFieldName(fieldName, 52890))
                {
                    return AddBasicFieldReference(55022, 12696);
                }
                if (IsFieldName(fieldName, 55253))
                {
                    return AddBasicFieldReference(55022, 25930);
                }
                if (IsFieldName(fieldName, 54888))
                {
                    return AddBasicFieldReference(55022, 26080);
                }
                if (IsFieldName(fieldName, 55236))
                {
                    return AddBasicFieldReference(55022, 26080);
                }
                if (IsFieldName(fieldName, 12294))
                {
                    return AddBasicFieldReference(55022, 12294);
                }
                if (IsFieldName(fieldName, 54905))
                {
                    return AddBasicFieldReference(55022, 12328);
                }
                if (IsFieldName(fieldName, 53040))
                {
                    return AddBasicFieldReference(55022, 12808);
                }
                if (IsFieldName(fieldName, 54789))
                {
                    // Type-4 name 2801 also yields (55022, 8975), so two different names, under
                    // two different types, produce the same basic-list text.
                    return AddBasicFieldReference(55022, 8975);
                }
                if (IsFieldName(fieldName, 7869))
                {
                    return AddBasicFieldReference(55022, 13992);
                }
                if (IsFieldName(fieldName, 54802))
                {
                    return AddBasicFieldReference(55022, 54816);
                }
                if (IsFieldName(fieldName, 54836))
                {
                    return AddBasicFieldReference(55022, 13924);
                }
                if (IsFieldName(fieldName, 51935))
                {
                    return AddBasicFieldReference(55022, 51935);
                }
                if (IsFieldName(fieldName, 54726))
                {
                    return AddBasicFieldReference(55022, 54744);
                }
                if (IsFieldName(fieldName, 54760))
                {
                    return AddBasicFieldReference(55022, 54782);
                }
                if (IsFieldName(fieldName, 54673))
                {
                    return AddBasicFieldReference(55022, 54698);
                }
                if (IsFieldName(fieldName, 54592))
                {
                    return AddBasicFieldReference(55022, 51855);
                }
                // A type-1 name that matched no entry is accepted only if it starts with one of
                // these three prefixes. Otherwise the type-1 fallback is returned and neither list
                // changes. StartsWith(string) compares using the current culture.
                if (!fieldName.StartsWith(StringLookup.coe(54608)) && !fieldName.StartsWith(StringLookup.coe(54615)) && !fieldName.StartsWith(StringLookup.coe(54622)))
                {
                    // Traced for a name that starts with the second prefix but not the first: the
                    // first negated test is true and the second is false. && stops before the
                    // third test, the fallback is skipped, and the name goes on to be recorded
                    // below.
                    return StringLookup.coe(54629);
                }
                // The caller's fieldName is used as given for the field part. Every other branch
                // builds its result only from lookup keys. The result is recorded in the basic
                // list, just as AddBasicFieldReference does.
                string field = FormatPair(StringLookup.coe(55022), fieldName);
                // This appends directly rather than through AddBasicFieldReference, because that
                // method accepts only two lookup keys and cannot take the caller's text as the
                // field part.
                m_pBasicFieldList.Add(field);
                return field;
            }
            // The type-2 block uses table key 54652. Unlike type 1, an unmatched name has no
            // prefix rule and gets the type-2 fallback directly.
            if (2 == entityType)
            {
                if (IsFieldName(fieldName, 54641))
                {
                    return AddUdfReference(60028);
                }
                if (IsFieldName(fieldName, 54646))
                {
                    return AddUdfReference(60025);
                }
                if (IsFieldName(fieldName, 10163))
                {
                    // Type 4 reaches (54652, 5181), (54652, 10513) and (54652, 10385) through
                    // names 60075, 60084 and 60066. Those references can enter the basic list
                    // under either type.
                    return AddBasicFieldReference(54652, 5181);
                }
                if (IsFieldName(fieldName, 10513))
                {
                    return AddBasicFieldReference(54652, 10513);
                }
                if (IsFieldName(fieldName, 10706))
                {
                    return AddBasicFieldReference(54652, 10706);
                }
                if (IsFieldName(fieldName, 54654))
                {
                    return AddBasicFieldReference(54652, 10385);
                }
                if (IsFieldName(fieldName, 5266))
                {
                    return AddBasicFieldReference(54652, 8564);
                }
                if (IsFieldName(fieldName, 3343))
                {
                    return AddBasicFieldReference(54652, 8620);
                }
                if (IsFieldName(fieldName, 12027))
                {
                    return AddBasicFieldReference(54652, 8529);
                }
                if (IsFieldName(fieldName, 35))
                {
                    // Name key 35 maps to field key 5642 here, but under type 3 it maps to field
                    // key 35 itself.
                    return AddBasicFieldReference(54652, 5642);
                }
                if (IsFieldName(fieldName, 11862))
                {
                    return AddBasicFieldReference(54652, 11618);
                }
                if (IsFieldName(fieldName, 11783))
                {
                    return AddBasicFieldReference(54652, 11523);
                }
                if (IsFieldName(fieldName, 11831))
                {
                    return AddBasicFieldReference(54652, 11555);
                }
                if (IsFieldName(fieldName, 54544))
                {
                    return AddBasicFieldReference(54652, 11404);
                }
                if (IsFieldName(fieldName, 8671))
                {
                    return AddBasicFieldReference(54652, 8671);
                }
                if (IsFieldName(fieldName, 54553))
                {
                    return AddBasicFieldReference(54652, 8753);
                }
                // For type 2 this name is reached only when IsColumnKind(fieldId) was false, because the
                // shared block tests 17532 first. It then resolves to (54652, 11438) instead of
                // (23525, 31529).
                if (IsFieldName(fieldName, 17532))
                {
                    return AddBasicFieldReference(54652, 11438);
                }
                if (IsFieldName(fieldName, 17412))
                {
                    return AddBasicFieldReference(54652, 8975);
                }
                if (IsFieldName(fieldName, 55253))
                {
                    return AddBasicFieldReference(54652, 25930);
                }
                if (IsFieldName(fieldName, 25896))
                {
                    return AddBasicFieldReference(54652, 25896);
                }
                if (IsFieldName(fieldName, 54557))
                {
                    return AddBasicFieldReference(54652, 10926);
                }
                if (IsFieldName(fieldName, 27932))
                {
                    // Under type 2, 27932 keeps its own field key, while type 1 maps it to 15504.
                    // Changing one type's entry does not carry over to the others.
                    return AddBasicFieldReference(54652, 27932);
                }
                if (IsFieldName(fieldName, 12046))
                {
                    return AddBasicFieldReference(54652, 12046);
                }
                if (IsFieldName(fieldName, 54571))
                {
                    return AddBasicFieldReference(54652, 12112);
                }
                if (IsFieldName(fieldName, 10880))
                {
                    return AddBasicFieldReference(54652, 10880);
                }
                if (IsFieldName(fieldName, 54580))
                {
                    return AddBasicFieldReference(54652, 8721);
                }
                if (IsFieldName(fieldName, 55236))
                {
                    return AddBasicFieldReference(54652, 26080);
                }
                if (IsFieldName(fieldName, 55276))
                {
                    return AddBasicFieldReference(54652, 25826);
                }
                if (IsFieldName(fieldName, 9744))
                {
                    return AddBasicFieldReference(54652, 12168);
                }
                if (IsFieldName(fieldName, 54589))
                {
                    return AddBasicFieldReference(54652, 10643);
                }
                if (IsFieldName(fieldName, 53495))
                {
                    return AddBasicFieldReference(54652, 5127);
                }
                if (IsFieldName(fieldName, 15228))
                {
                    return AddBasicFieldReference(54652, 5127);
                }
                // Like every per-type block, this one ends in a return. Without it, an unmatched
                // type-2 name would fail the type-3, 9, 5 and 4 tests and end at the shared
                // fallback for key 59726 instead of this one.
                return StringLookup.coe(54476);
            }
            // The type-3 block uses table key 23455. No shared block or access check applies to
            // type 3.
            if (3 == entityType)
            {
                if (IsFieldName(fieldName, 10093))
                {
                    return AddUdfReference(60028);
                }
                if (IsFieldName(fieldName, 4687))
                {
                    return AddUdfReference(60025);
                }
                if (IsFieldName(fieldName, 15228))
                {
                    return AddBasicFieldReference(23455, 54488);
                }
                if (IsFieldName(fieldName, 2801))
                {
                    return AddBasicFieldReference(23455, 2801);
                }
                if (IsFieldName(fieldName, 14284))
                {
                    return AddBasicFieldReference(23455, 54499);
                }
                if (IsFieldName(fieldName, 52880))
                {
                    return AddBasicFieldReference(23455, 15660);
                }
                if (IsFieldName(fieldName, 15567))
                {
                    return AddBasicFieldReference(23455, 15567);
                }
                // Here name key 15504 maps to field key 27932. Under type 1, both 15504 and 27932
                // map to field key 15504.
                if (IsFieldName(fieldName, 15504))
                {
                    return AddBasicFieldReference(23455, 27932);
                }
                if (IsFieldName(fieldName, 25896))
                {
                    return AddBasicFieldReference(23455, 25896);
                }
                if (IsFieldName(fieldName, 55276))
                {
                    return AddBasicFieldReference(23455, 25826);
                }
                if (IsFieldName(fieldName, 53153))
                {
                    return AddBasicFieldReference(23455, 13261);
                }
                if (IsFieldName(fieldName, 5266))
                {
                    return AddBasicFieldReference(23455, 8564);
                }
                if (IsFieldName(fieldName, 54914))
                {
                    // Name 54914 becomes field key 11862 here, while type 1 sends both 54914 and
                    // 11862 to 11618.
                    return AddBasicFieldReference(23455, 11862);
                }
                if (IsFieldName(fieldName, 13088))
                {
                    return AddBasicFieldReference(23455, 54512);
                }
                if (IsFieldName(fieldName, 52983))
                {
                    return AddBasicFieldReference(23455, 12975);
                }
                if (IsFieldName(fieldName, 52869))
                {
                    return AddBasicFieldReference(23455, 2730);
                }
                if (IsFieldName(fieldName, 53142))
                {
                    return AddBasicFieldReference(23455, 54519);
                }
                if (IsFieldName(fieldName, 52962))
                {
                    return AddBasicFieldReference(23455, 54406);
                }
                if (IsFieldName(fieldName, 52890))
                {
                    return AddBasicFieldReference(23455, 52906);
                }
                if (IsFieldName(fieldName, 55253))
                {
                    return AddBasicFieldReference(23455, 25930);
                }
                if (IsFieldName(fieldName, 55236))
                {
                    return AddBasicFieldReference(23455, 26080);
                }
                if (IsFieldName(fieldName, 54905))
                {
                    return AddBasicFieldReference(23455, 12328);
                }
                if (IsFieldName(fieldName, 35))
                {
                    return AddBasicFieldReference(23455, 35);
                }
                if (IsFieldName(fieldName, 54425))
                {
                    return AddBasicFieldReference(23455, 54425);
                }
                if (IsFieldName(fieldName, 54435))
                {
                    return AddBasicFieldReference(23455, 54435);
                }
                if (IsFieldName(fieldName, 54452))
                {
                    return AddBasicFieldReference(23455, 54336);
                }
                if (IsFieldName(fieldName, 54365))
                {
                    return AddBasicFieldReference(23455, 54383);
                }
                if (IsFieldName(fieldName, 54284))
                {
                    return AddBasicFieldReference(23455, 54297);
                }
                if (IsFieldName(fieldName, 54335))
                {
                    return AddBasicFieldReference(23455, 60364);
                }
                if (IsFieldName(fieldName, 60388))
                {
                    return AddBasicFieldReference(23455, 60401);
                }
                if (IsFieldName(fieldName, 60297))
                {
                    return AddBasicFieldReference(23455, 60311);
                }
                if (IsFieldName(fieldName, 60333))
                {
                    return AddBasicFieldReference(23455, 60228);
                }
                if (IsFieldName(fieldName, 60249))
                {
                    return AddBasicFieldReference(23455, 60279);
                }
                // Each type has its own fallback key: 54629 for type 1, 54476 for type 2, 60179
                // here, 60130 for type 9, 60153 for type 5, 59726 for types 0 and 6 to 8, and
                // 59714 for type 4. No single string marks an unmatched name across all types.
                return StringLookup.coe(60179);
            }
            // The type-9 block uses table key 60191, and each name maps to a field key equal to
            // its own name key.
            if (9 == entityType)
            {
                if (IsFieldName(fieldName, 2801))
                {
                    return AddBasicFieldReference(60191, 2801);
                }
                if (IsFieldName(fieldName, 60193))
                {
                    return AddBasicFieldReference(60191, 60193);
                }
                if (IsFieldName(fieldName, 53917))
                {
                    return AddBasicFieldReference(60191, 53917);
                }
                if (IsFieldName(fieldName, 60200))
                {
                    return AddBasicFieldReference(60191, 60200);
                }
                if (IsFieldName(fieldName, 60209))
                {
                    return AddBasicFieldReference(60191, 60209);
                }
                if (IsFieldName(fieldName, 60220))
                {
                    return AddBasicFieldReference(60191, 60220);
                }
                if (IsFieldName(fieldName, 60104))
                {
                    return AddBasicFieldReference(60191, 60104);
                }
                if (IsFieldName(fieldName, 60114))
                {
                    return AddBasicFieldReference(60191, 60114);
                }
                return StringLookup.coe(60130);
            }
            // Type 5 accepts a single name. It maps the same way as that name under type 4, to
            // (60151, 2801).
            if (5 == entityType)
            {
                if (IsFieldName(fieldName, 60142))
                {
                    return AddBasicFieldReference(60151, 2801);
                }
                // Type 5 does not fall through to the type-4 list on a miss. Every name other than
                // 60142 returns here, even names that type 4 would accept.
                return StringLookup.coe(60153);
            }
            // Types 0, 6, 7 and 8 arrive here and share one fallback; type 0 arrives only after
            // missing the shared block. Only type 4 continues past this point.
            if (4 != entityType)
            {
                // Types 6 to 8 reach this return without calling IsFieldName. For them fieldName
                // is never read and may be null, and fieldId has no effect on the result.
                return StringLookup.coe(59726);
            }
            // Type 4 uses table keys that also belong to other types (23525, 54652, 55022, 60151),
            // plus 60046 of its own. A column change in those tables may need the same change
            // here. No IsColumnKind check applies, even for names that types 1 and 2 check, such as 17532.
            if (IsFieldName(fieldName, 60037))
            {
                // This is the same reference that name 8232 gives in the shared block for types 0
                // to 2.
                return AddBasicFieldReference(23525, 25653);
            }
            if (IsFieldName(fieldName, 60142))
            {
                return AddBasicFieldReference(60151, 2801);
            }
            if (IsFieldName(fieldName, 966))
            {
                return AddBasicFieldReference(60046, 966);
            }
            if (IsFieldName(fieldName, 60048))
            {
                return AddBasicFieldReference(23525, 24423);
            }
            if (IsFieldName(fieldName, 60057))
            {
                return AddBasicFieldReference(23525, 24323);
            }
            if (IsFieldName(fieldName, 60066))
            {
                return AddBasicFieldReference(54652, 10385);
            }
            if (IsFieldName(fieldName, 60075))
            {
                return AddBasicFieldReference(54652, 5181);
            }
            if (IsFieldName(fieldName, 60084))
            {
                return AddBasicFieldReference(54652, 10513);
            }
            if (IsFieldName(fieldName, 60093))
            {
                return AddBasicFieldReference(23525, 24336);
            }
            if (IsFieldName(fieldName, 17532))
            {
                return AddBasicFieldReference(23525, 31529);
            }
            if (IsFieldName(fieldName, 59974))
            {
                return AddBasicFieldReference(60046, 3281);
            }
            // The same name key resolves per type. 2801 gives (55022, 8975) here, (23455, 2801)
            // for type 3 and (60191, 2801) for type 9. For types 0 to 2 it goes through the shared
            // block first.
            if (IsFieldName(fieldName, 2801))
            {
                return AddBasicFieldReference(55022, 8975);
            }
            if (IsFieldName(fieldName, 59983))
            {
                return AddBasicFieldReference(23525, 24259);
            }
            if (IsFieldName(fieldName, 59992))
            {
                return AddBasicFieldReference(60046, 25930);
            }
            if (IsFieldName(fieldName, 25896))
            {
                // Name 25896 always ends on field key 25896, whichever table key lists it: 23525
                // in the shared block, 55022, 54652 and 23455 in the type blocks, and 60046 here.
                return AddBasicFieldReference(60046, 25896);
            }
            if (IsFieldName(fieldName, 4912))
            {
                return AddBasicFieldReference(60046, 3878);
            }
            if (IsFieldName(fieldName, 60003))
            {
                return AddBasicFieldReference(23525, 26329);
            }
            if (IsFieldName(fieldName, 60012))
            {
                return AddBasicFieldReference(23525, 26292);
            }
            if (IsFieldName(fieldName, 60021))
            {
                return AddBasicFieldReference(23525, 26127);
            }
            if (IsFieldName(fieldName, 60030))
            {
                return AddBasicFieldReference(60046, 3818);
            }
            if (IsFieldName(fieldName, 59911))
            {
                return AddBasicFieldReference(23525, 25757);
            }
            if (IsFieldName(fieldName, 59920))
            {
                return AddBasicFieldReference(60046, 1135);
            }
            if (IsFieldName(fieldName, 59929))
            {
                return AddBasicFieldReference(55022, 15567);
            }
            if (IsFieldName(fieldName, 24284))
            {
                return AddBasicFieldReference(23525, 24284);
            }
            if (IsFieldName(fieldName, 59938))
            {
                return AddBasicFieldReference(23525, 24205);
            }
            if (IsFieldName(fieldName, 59946))
            {
                return AddBasicFieldReference(23525, 24254);
            }
            if (IsFieldName(fieldName, 59955))
            {
                return AddBasicFieldReference(23525, 24175);
            }
            if (IsFieldName(fieldName, 59964))
            {
                return AddBasicFieldReference(23525, 24309);
            }
            if (IsFieldName(fieldName, 59845))
            {
                return AddBasicFieldReference(23525, 24230);
            }
            if (IsFieldName(fieldName, 59854))
            {
                return AddBasicFieldReference(23525, 24151);
            }
            if (IsFieldName(fieldName, 59863))
            {
                return AddBasicFieldReference(23525, 24072);
            }
            if (IsFieldName(fieldName, 59872))
            {
                return AddBasicFieldReference(23525, 24671);
            }
            if (IsFieldName(fieldName, 59881))
            {
                return AddBasicFieldReference(23525, 24620);
            }
            if (IsFieldName(fieldName, 59890))
            {
                return AddBasicFieldReference(23525, 26617);
            }
            if (IsFieldName(fieldName, 59899))
            {
                return AddBasicFieldReference(23525, 26438);
            }
            if (IsFieldName(fieldName, 3343))
            {
                // Name 3343 keeps its own field key here, but under type 2 it maps to field key
                // 8620.
                return AddBasicFieldReference(60046, 3343);
            }
            if (IsFieldName(fieldName, 59780))
            {
                return AddBasicFieldReference(23525, 25683);
            }
            if (IsFieldName(fieldName, 59789))
            {
                return AddBasicFieldReference(60046, 7637);
            }
            if (IsFieldName(fieldName, 59798))
            {
                return AddBasicFieldReference(23525, 24356);
            }
            if (IsFieldName(fieldName, 59807))
            {
                return AddBasicFieldReference(23525, 24379);
            }
            if (IsFieldName(fieldName, 4834))
            {
                return AddBasicFieldReference(60046, 59816);
            }
            if (IsFieldName(fieldName, 25757))
            {
                // Field key 25757 is reached here with table key 60046 by name 25757, and with
                // table key 23525 by name 59911 above. The two results differ only in their table
                // part.
                return AddBasicFieldReference(60046, 25757);
            }
            if (IsFieldName(fieldName, 59830))
            {
                // This is the last type-4 name. Each name above is tested in turn, so an unmatched
                // type-4 name is compared against every entry before the fallback is returned.
                return AddBasicFieldReference(23525, 29820);
            }
            // The type-4 fallback is returned without recording, as are the other per-type
            // fallbacks.
            return StringLookup.coe(59714);
        }

        /// <summary>
        /// String.CompareTo is culture-sensitive, so a match follows the current culture's rules
        /// rather than ordinal equality. fieldName must not be null once name matching starts,
        /// because calling CompareTo on null throws NullReferenceException.
        /// </summary>
        private bool IsFieldName(string fieldName, int nameKey)
        {
            // String.CompareTo returns a positive value for a null argument, so a null lookup
            // result never counts as a match. The culture comparison used here is case-sensitive,
            // so names that differ only in letter case do not match. Switching to an ordinal or
            // case-insensitive comparison would change which names resolve.
            return 0 == fieldName.CompareTo(StringLookup.coe(nameKey));
        }

        /// <summary>
        /// The reference is built from two lookup keys through FormatPair. It is added to the basic list
        /// before being returned, so the stored and returned text are the same.
        /// </summary>
        private string AddBasicFieldReference(int tableKey, int fieldKey)
        {
            // Both keys go through the same lookup, so the table part and the field part come from
            // one string table. Shared table keys such as 23525 are looked up again on every call.
            string reference = FormatPair(StringLookup.coe(tableKey), StringLookup.coe(fieldKey));
            // Nothing checks whether the list already holds this text. Resolving the same name
            // twice, or two aliases of one column, adds the entry twice.
            m_pBasicFieldList.Add(reference.ToString());
            return reference;
        }

        /// <summary>
        /// The reference is a lookup prefix, the id in decimal, then a lookup suffix. For example,
        /// udfId 60045 places the digits "60045" between the two. It is added to the UDF list,
        /// never to the basic list.
        /// </summary>
        private string AddUdfReference(int udfId)
        {
            // Convert.ToString on an int gives plain decimal digits with no padding, so udfId 7
            // becomes "7". Only positive values reach here: a positive udfId from the caller, or
            // the constant ids in the type 1 to 3 blocks.
            string reference = string.Concat(StringLookup.coe(53523), System.Convert.ToString(udfId), StringLookup.coe(8220));
            // The same text can come from a direct id or from a name match. For example, udfId
            // 60028 and, with udfId 0, name 10093 under type 3 both append this identical entry.
            m_pUdfList.Add(reference);
            return reference;
        }
    }
}
