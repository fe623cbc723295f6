/*
 * Declares the program's exception types, a log severity enum and the event arguments that carry a
 * log entry. Nearly every class derives from MxException and follows one two-step path: the
 * parameterless constructor forwards an empty detail to the string constructor, which, after
 * MxException's own parameterless constructor has run, writes a fixed text into the inherited key
 * field and only then passes the detail to the inherited Init. Apart from one extra constructor on
 * MxRescheduleDependentException, the key text is the only difference between these classes, so
 * callers tell failures apart by type. InputDataException and EntryNotFoundException skip
 * MxException and hand a message straight to Exception. LogItemType and LogItemEventArgs pair a
 * severity with a text.
 */
using System;

namespace Valraria.Data
{
    // The exceptions that the data classes throw and catch; each one, like those in
    // MxMaAccessException.cs, sets its resource key (its name without "Mx") and calls Init.

    [Serializable]
    public class MxChangePasswordException : MxException
    {
        /// <summary>
        /// Chaining through this("") keeps the key and Init steps in the string constructor alone,
        /// so they run once per object, and Init receives an empty detail instead of null when the
        /// thrower has nothing to add.
        /// </summary>
        public MxChangePasswordException() : this("") { }

        /// <summary>
        /// No base(...) call is written, so MxException's parameterless constructor runs first; a
        /// null sDetail is passed on to Init unchanged, because only the parameterless path turns
        /// an absent detail into an empty string.
        /// </summary>
        public MxChangePasswordException(string sDetail)
        {
            // The key is written before base.Init is called, and that order means Init already
            // sees this class's key rather than whatever key held after the base constructor ran.
            this.key = "ChangePasswordException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// [Serializable] is not inherited, so each class here carries it itself; a new class derived
    /// from any of these needs its own attribute to stay serializable.
    /// </summary>
    [Serializable]
    public class MxChangePasswordOldPasswordCorrectException : MxException
    {
        /// <summary>
        /// This type and MxChangePasswordException both derive straight from MxException, so a
        /// catch for either one does not catch the other; only catch (MxException) takes both.
        /// </summary>
        public MxChangePasswordOldPasswordCorrectException() : this("") { }

        public MxChangePasswordOldPasswordCorrectException(string sDetail)
        {
            // The key is a plain string literal that nothing checks against the class name, so
            // renaming the class leaves this text as it is unless it is changed by hand.
            this.key = "ChangePasswordOldPasswordCorrectException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// Neither this class name nor its key RelationshipDoesntExist ends in Exception, unlike most
    /// types here, and the same holds for MxRelationshipAlreadyExists below.
    /// </summary>
    [Serializable]
    public class MxRelationshipDoesntExist : MxException
    {
        public MxRelationshipDoesntExist() : this("") { }

        public MxRelationshipDoesntExist(string sDetail)
        {
            this.key = "RelationshipDoesntExist";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxRelationshipAlreadyExists : MxException
    {
        /// <summary>
        /// The parameterless form leaves the detail empty, so any text naming the relationship
        /// involved has to come through the string constructor.
        /// </summary>
        public MxRelationshipAlreadyExists() : this("") { }

        public MxRelationshipAlreadyExists(string sDetail)
        {
            this.key = "RelationshipAlreadyExists";
            base.Init(sDetail);
        }
    }

    // The address book database exceptions the web site (018) catches and throws.
    [Serializable]
    public class MxDbServerRunningException : MxException
    {
        /// <summary>
        /// None of these classes derives from another, so the order of their catch clauses does not
        /// matter, but a catch (MxException) placed before any of them makes the later clauses
        /// unreachable and the compiler rejects it.
        /// </summary>
        public MxDbServerRunningException() : this("") { }

        public MxDbServerRunningException(string sDetail)
        {
            this.key = "DbServerRunningException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxCheckLoginDbException : MxException
    {
        public MxCheckLoginDbException() : this("") { }

        public MxCheckLoginDbException(string sDetail)
        {
            this.key = "CheckLoginDbException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// MxLoginWithoutAdminException, MxLoginBySAException, MxLoginABException and MxLoginException
    /// further down are unrelated sibling types; catching one of them does not catch the other
    /// three.
    /// </summary>
    [Serializable]
    public class MxLoginWithoutAdminException : MxException
    {
        public MxLoginWithoutAdminException() : this("") { }

        public MxLoginWithoutAdminException(string sDetail)
        {
            this.key = "LoginWithoutAdminException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxLoginBySAException : MxException
    {
        public MxLoginBySAException() : this("") { }

        public MxLoginBySAException(string sDetail)
        {
            this.key = "LoginBySAException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The Employ, Remove and Create database exceptions that follow differ only in their key, so a
    /// handler that treats them alike has to catch MxException or list all three.
    /// </summary>
    [Serializable]
    public class MxEmployDbException : MxException
    {
        public MxEmployDbException() : this("") { }

        public MxEmployDbException(string sDetail)
        {
            this.key = "EmployDbException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxRemoveDbException : MxException
    {
        public MxRemoveDbException() : this("") { }

        public MxRemoveDbException(string sDetail)
        {
            this.key = "RemoveDbException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxCreateDbException : MxException
    {
        public MxCreateDbException() : this("") { }

        public MxCreateDbException(string sDetail)
        {
            this.key = "CreateDbException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxAdministratorRoleException : MxException
    {
        public MxAdministratorRoleException() : this("") { }

        public MxAdministratorRoleException(string sDetail)
        {
            this.key = "AdministratorRoleException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxCompatibleDbVersionException : MxException
    {
        public MxCompatibleDbVersionException() : this("") { }

        public MxCompatibleDbVersionException(string sDetail)
        {
            this.key = "CompatibleDbVersionException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxNtAuthenticationException : MxException
    {
        public MxNtAuthenticationException() : this("") { }

        public MxNtAuthenticationException(string sDetail)
        {
            this.key = "NtAuthenticationException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxLoginABException : MxException
    {
        public MxLoginABException() : this("") { }

        public MxLoginABException(string sDetail)
        {
            this.key = "LoginABException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// This class, MxDbPasswordCaseSensitivityException below and
    /// MxValidPasswordPolicyTokenException further down are siblings; a catch for any one of the
    /// three lets the other two through.
    /// </summary>
    [Serializable]
    public class MxDbPasswordPolicyException : MxException
    {
        public MxDbPasswordPolicyException() : this("") { }

        public MxDbPasswordPolicyException(string sDetail)
        {
            this.key = "DbPasswordPolicyException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxDbPasswordCaseSensitivityException : MxException
    {
        public MxDbPasswordCaseSensitivityException() : this("") { }

        public MxDbPasswordCaseSensitivityException(string sDetail)
        {
            this.key = "DbPasswordCaseSensitivityException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The string constructor is public and takes any text, so nothing here limits the length or
    /// content of the detail a caller hands to Init.
    /// </summary>
    [Serializable]
    public class MxCreateObjectException : MxException
    {
        public MxCreateObjectException() : this("") { }

        public MxCreateObjectException(string sDetail)
        {
            this.key = "CreateObjectException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// MxDateTimeIsNullPossibleException and MxDateTimeIsValidException below are separate types
    /// with separate keys, so code reporting either failure must throw the matching one to get its
    /// key.
    /// </summary>
    [Serializable]
    public class MxDateTimeIsNullPossibleException : MxException
    {
        public MxDateTimeIsNullPossibleException() : this("") { }

        public MxDateTimeIsNullPossibleException(string sDetail)
        {
            this.key = "DateTimeIsNullPossibleException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxDateTimeIsValidException : MxException
    {
        public MxDateTimeIsValidException() : this("") { }

        public MxDateTimeIsValidException(string sDetail)
        {
            this.key = "DateTimeIsValidException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxDeletableObjectException : MxException
    {
        public MxDeletableObjectException() : this("") { }

        public MxDeletableObjectException(string sDetail)
        {
            this.key = "DeletableObjectException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The right exceptions, Delete here and Insert, Modify and Read further down, are four
    /// siblings; a handler for missing rights in general has to list all four or catch MxException.
    /// </summary>
    [Serializable]
    public class MxDeleteRightException : MxException
    {
        public MxDeleteRightException() : this("") { }

        public MxDeleteRightException(string sDetail)
        {
            this.key = "DeleteRightException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The range exceptions for Double, Integer and Long values are three unrelated types, so a
    /// value checked as a long throws MxLongCheckValueInRangeException and a handler for the
    /// integer one misses it.
    /// </summary>
    [Serializable]
    public class MxDoubleCheckValueInRangeException : MxException
    {
        public MxDoubleCheckValueInRangeException() : this("") { }

        public MxDoubleCheckValueInRangeException(string sDetail)
        {
            this.key = "DoubleCheckValueInRangeException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxExistsExternalAccountException : MxException
    {
        public MxExistsExternalAccountException() : this("") { }

        public MxExistsExternalAccountException(string sDetail)
        {
            this.key = "ExistsExternalAccountException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxFindObjectException : MxException
    {
        public MxFindObjectException() : this("") { }

        public MxFindObjectException(string sDetail)
        {
            this.key = "FindObjectException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxInsertRightException : MxException
    {
        public MxInsertRightException() : this("") { }

        public MxInsertRightException(string sDetail)
        {
            this.key = "InsertRightException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxIntegerCheckValueInRangeException : MxException
    {
        public MxIntegerCheckValueInRangeException() : this("") { }

        public MxIntegerCheckValueInRangeException(string sDetail)
        {
            this.key = "IntegerCheckValueInRangeException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxKeyTypeException : MxException
    {
        public MxKeyTypeException() : this("") { }

        public MxKeyTypeException(string sDetail)
        {
            this.key = "KeyTypeException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxLinkedDocumentException : MxException
    {
        public MxLinkedDocumentException() : this("") { }

        public MxLinkedDocumentException(string sDetail)
        {
            this.key = "LinkedDocumentException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxLocationForAppointmentException : MxException
    {
        public MxLocationForAppointmentException() : this("") { }

        public MxLocationForAppointmentException(string sDetail)
        {
            this.key = "LocationForAppointmentException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// Despite its general name, MxLoginException is not a base of the other login exceptions; it
    /// derives from MxException like the rest, so catching it leaves those to propagate.
    /// </summary>
    [Serializable]
    public class MxLoginException : MxException
    {
        public MxLoginException() : this("") { }

        public MxLoginException(string sDetail)
        {
            this.key = "LoginException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxLongCheckValueInRangeException : MxException
    {
        public MxLongCheckValueInRangeException() : this("") { }

        public MxLongCheckValueInRangeException(string sDetail)
        {
            this.key = "LongCheckValueInRangeException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxMaConfigConnectionException : MxException
    {
        public MxMaConfigConnectionException() : this("") { }

        public MxMaConfigConnectionException(string sDetail)
        {
            this.key = "MaConfigConnectionException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxMandatoryFieldException : MxException
    {
        public MxMandatoryFieldException() : this("") { }

        public MxMandatoryFieldException(string sDetail)
        {
            this.key = "MandatoryFieldException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxModifiableFieldException : MxException
    {
        public MxModifiableFieldException() : this("") { }

        public MxModifiableFieldException(string sDetail)
        {
            this.key = "ModifiableFieldException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxModifyRightException : MxException
    {
        public MxModifyRightException() : this("") { }

        public MxModifyRightException(string sDetail)
        {
            this.key = "ModifyRightException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxNewUdfExistsException : MxException
    {
        public MxNewUdfExistsException() : this("") { }

        public MxNewUdfExistsException(string sDetail)
        {
            this.key = "NewUdfExistsException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxNotTrueNumValueException : MxException
    {
        public MxNotTrueNumValueException() : this("") { }

        public MxNotTrueNumValueException(string sDetail)
        {
            this.key = "NotTrueNumValueException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxOpportunityUsingStrategyException : MxException
    {
        public MxOpportunityUsingStrategyException() : this("") { }

        public MxOpportunityUsingStrategyException(string sDetail)
        {
            this.key = "OpportunityUsingStrategyException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxOptionListDefinedException : MxException
    {
        public MxOptionListDefinedException() : this("") { }

        public MxOptionListDefinedException(string sDetail)
        {
            this.key = "OptionListDefinedException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// MxProcessSearchStringException, MxSupportedKeywordSearchStringException and
    /// MxVerifyFieldSearchStringException at the end are siblings with different keys, not a
    /// hierarchy.
    /// </summary>
    [Serializable]
    public class MxProcessSearchStringException : MxException
    {
        public MxProcessSearchStringException() : this("") { }

        public MxProcessSearchStringException(string sDetail)
        {
            this.key = "ProcessSearchStringException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxReadRightException : MxException
    {
        public MxReadRightException() : this("") { }

        public MxReadRightException(string sDetail)
        {
            this.key = "ReadRightException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// Besides the usual pair, this class has a third constructor that formats progress counts into
    /// the detail and then chains into the string constructor, so the key is still set once and
    /// Init still runs once.
    /// </summary>
    [Serializable]
    public class MxRescheduleDependentException : MxException
    {
        public MxRescheduleDependentException() : this("") { }

        /// <summary>
        /// The count constructor reaches this one with text such as 3/5, 1/2 for iAppointmentsDone
        /// 3, iAppointments 5, iTasksDone 1 and iTasksCount 2; the first int plus "/" already makes
        /// string concatenation, so the numbers are never added together.
        /// </summary>
        public MxRescheduleDependentException(string sDetail)
        {
            this.key = "RescheduleDependentException";
            base.Init(sDetail);
        }

        /// <summary>How many of the dependent appointments and tasks were moved, out of how many.</summary>
        public MxRescheduleDependentException(int iAppointmentsDone, int iAppointments, int iTasksDone, int iTasksCount)
            : this(iAppointmentsDone + "/" + iAppointments + ", " + iTasksDone + "/" + iTasksCount) { }
    }

    [Serializable]
    public class MxSaveObjectPropsException : MxException
    {
        public MxSaveObjectPropsException() : this("") { }

        public MxSaveObjectPropsException(string sDetail)
        {
            this.key = "SaveObjectPropsException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxStringCheckCharacterCountException : MxException
    {
        public MxStringCheckCharacterCountException() : this("") { }

        public MxStringCheckCharacterCountException(string sDetail)
        {
            this.key = "StringCheckCharacterCountException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxSupportedCharactersException : MxException
    {
        public MxSupportedCharactersException() : this("") { }

        public MxSupportedCharactersException(string sDetail)
        {
            this.key = "SupportedCharactersException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxSupportedDocumentTypeException : MxException
    {
        public MxSupportedDocumentTypeException() : this("") { }

        public MxSupportedDocumentTypeException(string sDetail)
        {
            this.key = "SupportedDocumentTypeException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxSupportedKeywordSearchStringException : MxException
    {
        public MxSupportedKeywordSearchStringException() : this("") { }

        public MxSupportedKeywordSearchStringException(string sDetail)
        {
            this.key = "SupportedKeywordSearchStringException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The UdfFormula exceptions run from here to MxUdfFormulaUnaryOperatorException; all are
    /// direct MxException children, so catch (MxException) is the only single clause that takes
    /// every one of them.
    /// </summary>
    [Serializable]
    public class MxUdfFormulaCheckConditionException : MxException
    {
        public MxUdfFormulaCheckConditionException() : this("") { }

        public MxUdfFormulaCheckConditionException(string sDetail)
        {
            this.key = "UdfFormulaCheckConditionException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The CheckFor exceptions name the accepted operand types, Date, DateOrNumeric, Numeric,
    /// String, StringOrNumeric and StringOrNumericOrDate; each combination is its own type, not a
    /// mix of the single ones, so throwing the Date one is not caught by a DateOrNumeric handler.
    /// </summary>
    [Serializable]
    public class MxUdfFormulaCheckForDateException : MxException
    {
        public MxUdfFormulaCheckForDateException() : this("") { }

        public MxUdfFormulaCheckForDateException(string sDetail)
        {
            this.key = "UdfFormulaCheckForDateException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaCheckForDateOrNumericException : MxException
    {
        public MxUdfFormulaCheckForDateOrNumericException() : this("") { }

        public MxUdfFormulaCheckForDateOrNumericException(string sDetail)
        {
            this.key = "UdfFormulaCheckForDateOrNumericException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaCheckForNumericException : MxException
    {
        public MxUdfFormulaCheckForNumericException() : this("") { }

        public MxUdfFormulaCheckForNumericException(string sDetail)
        {
            this.key = "UdfFormulaCheckForNumericException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaCheckForOperatorException : MxException
    {
        public MxUdfFormulaCheckForOperatorException() : this("") { }

        public MxUdfFormulaCheckForOperatorException(string sDetail)
        {
            this.key = "UdfFormulaCheckForOperatorException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaCheckForStringException : MxException
    {
        public MxUdfFormulaCheckForStringException() : this("") { }

        public MxUdfFormulaCheckForStringException(string sDetail)
        {
            this.key = "UdfFormulaCheckForStringException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaCheckForStringOrNumericException : MxException
    {
        public MxUdfFormulaCheckForStringOrNumericException() : this("") { }

        public MxUdfFormulaCheckForStringOrNumericException(string sDetail)
        {
            this.key = "UdfFormulaCheckForStringOrNumericException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaCheckForStringOrNumericOrDateException : MxException
    {
        public MxUdfFormulaCheckForStringOrNumericOrDateException() : this("") { }

        public MxUdfFormulaCheckForStringOrNumericOrDateException(string sDetail)
        {
            this.key = "UdfFormulaCheckForStringOrNumericOrDateException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The LeftOperand group, Condition, Date, Numeric, String and StringNumericDate, mirrors the
    /// CheckFor group; when a member is added to one group, its key literal must be typed to match
    /// its class name.
    /// </summary>
    [Serializable]
    public class MxUdfFormulaConditionLeftOperandException : MxException
    {
        public MxUdfFormulaConditionLeftOperandException() : this("") { }

        public MxUdfFormulaConditionLeftOperandException(string sDetail)
        {
            this.key = "UdfFormulaConditionLeftOperandException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaDateLeftOperandException : MxException
    {
        public MxUdfFormulaDateLeftOperandException() : this("") { }

        public MxUdfFormulaDateLeftOperandException(string sDetail)
        {
            this.key = "UdfFormulaDateLeftOperandException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaExpectedCommaException : MxException
    {
        public MxUdfFormulaExpectedCommaException() : this("") { }

        public MxUdfFormulaExpectedCommaException(string sDetail)
        {
            this.key = "UdfFormulaExpectedCommaException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaExpectedLeftParenthesisException : MxException
    {
        public MxUdfFormulaExpectedLeftParenthesisException() : this("") { }

        public MxUdfFormulaExpectedLeftParenthesisException(string sDetail)
        {
            this.key = "UdfFormulaExpectedLeftParenthesisException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaExpressionForProperUdfTypeException : MxException
    {
        public MxUdfFormulaExpressionForProperUdfTypeException() : this("") { }

        public MxUdfFormulaExpressionForProperUdfTypeException(string sDetail)
        {
            this.key = "UdfFormulaExpressionForProperUdfTypeException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaExpressionNotConditionTypeException : MxException
    {
        public MxUdfFormulaExpressionNotConditionTypeException() : this("") { }

        public MxUdfFormulaExpressionNotConditionTypeException(string sDetail)
        {
            this.key = "UdfFormulaExpressionNotConditionTypeException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The Matched exceptions for double quotes, field braces and parentheses are siblings;
    /// catching one leaves the other two to propagate.
    /// </summary>
    [Serializable]
    public class MxUdfFormulaMatchedDoubleQuotesException : MxException
    {
        public MxUdfFormulaMatchedDoubleQuotesException() : this("") { }

        public MxUdfFormulaMatchedDoubleQuotesException(string sDetail)
        {
            this.key = "UdfFormulaMatchedDoubleQuotesException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaMatchedFieldBraceException : MxException
    {
        public MxUdfFormulaMatchedFieldBraceException() : this("") { }

        public MxUdfFormulaMatchedFieldBraceException(string sDetail)
        {
            this.key = "UdfFormulaMatchedFieldBraceException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaMatchedParenthesesException : MxException
    {
        public MxUdfFormulaMatchedParenthesesException() : this("") { }

        public MxUdfFormulaMatchedParenthesesException(string sDetail)
        {
            this.key = "UdfFormulaMatchedParenthesesException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaNoFullAccessException : MxException
    {
        public MxUdfFormulaNoFullAccessException() : this("") { }

        public MxUdfFormulaNoFullAccessException(string sDetail)
        {
            this.key = "UdfFormulaNoFullAccessException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaNumericLeftOperandException : MxException
    {
        public MxUdfFormulaNumericLeftOperandException() : this("") { }

        public MxUdfFormulaNumericLeftOperandException(string sDetail)
        {
            this.key = "UdfFormulaNumericLeftOperandException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// The Recognized exceptions for field, keyword and symbol are likewise three unrelated types,
    /// each with its own key.
    /// </summary>
    [Serializable]
    public class MxUdfFormulaRecognizedFieldException : MxException
    {
        public MxUdfFormulaRecognizedFieldException() : this("") { }

        public MxUdfFormulaRecognizedFieldException(string sDetail)
        {
            this.key = "UdfFormulaRecognizedFieldException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaRecognizedKeywordException : MxException
    {
        public MxUdfFormulaRecognizedKeywordException() : this("") { }

        public MxUdfFormulaRecognizedKeywordException(string sDetail)
        {
            this.key = "UdfFormulaRecognizedKeywordException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaRecognizedSymbolException : MxException
    {
        public MxUdfFormulaRecognizedSymbolException() : this("") { }

        public MxUdfFormulaRecognizedSymbolException(string sDetail)
        {
            this.key = "UdfFormulaRecognizedSymbolException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaStringLeftOperandException : MxException
    {
        public MxUdfFormulaStringLeftOperandException() : this("") { }

        public MxUdfFormulaStringLeftOperandException(string sDetail)
        {
            this.key = "UdfFormulaStringLeftOperandException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaStringNumericDateLeftOperandException : MxException
    {
        public MxUdfFormulaStringNumericDateLeftOperandException() : this("") { }

        public MxUdfFormulaStringNumericDateLeftOperandException(string sDetail)
        {
            this.key = "UdfFormulaStringNumericDateLeftOperandException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUdfFormulaUnaryOperatorException : MxException
    {
        public MxUdfFormulaUnaryOperatorException() : this("") { }

        public MxUdfFormulaUnaryOperatorException(string sDetail)
        {
            this.key = "UdfFormulaUnaryOperatorException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxUpdateCorporateCurrencyException : MxException
    {
        public MxUpdateCorporateCurrencyException() : this("") { }

        public MxUpdateCorporateCurrencyException(string sDetail)
        {
            this.key = "UpdateCorporateCurrencyException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// Shares the PasswordPolicy wording with MxDbPasswordPolicyException but is an unrelated type
    /// with its own key, so neither catch takes the other.
    /// </summary>
    [Serializable]
    public class MxValidPasswordPolicyTokenException : MxException
    {
        public MxValidPasswordPolicyTokenException() : this("") { }

        public MxValidPasswordPolicyTokenException(string sDetail)
        {
            this.key = "ValidPasswordPolicyTokenException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxAppointmentLinkFromPersonalException : MxException
    {
        public MxAppointmentLinkFromPersonalException() : this("") { }

        public MxAppointmentLinkFromPersonalException(string sDetail)
        {
            this.key = "AppointmentLinkFromPersonalException";
            base.Init(sDetail);
        }
    }

    /// <summary>A value the user typed that can't be saved; the message says why.</summary>
    [Serializable]
    public class InputDataException : Exception
    {
        /// <summary>
        /// The message goes straight to Exception's constructor, so no key is set and no Init runs,
        /// and a catch (MxException) does not take this exception.
        /// </summary>
        public InputDataException(string message) : base(message) { }
    }

    /// <summary>The record a key names is not there (any more).</summary>
    [Serializable]
    public class EntryNotFoundException : Exception
    {
        /// <summary>
        /// The message is always the fixed English text Entry not found and no constructor takes a
        /// detail, so the exception itself cannot say which key was missing.
        /// </summary>
        public EntryNotFoundException() : base("Entry not found") { }
    }

    /// <summary>
    /// From here the MxException pattern resumes after the two Exception-based classes; this type
    /// is unrelated to MxChangePasswordException despite the similar name.
    /// </summary>
    [Serializable]
    public class MxUserChangePasswordException : MxException
    {
        public MxUserChangePasswordException() : this("") { }

        public MxUserChangePasswordException(string sDetail)
        {
            this.key = "UserChangePasswordException";
            base.Init(sDetail);
        }
    }

    [Serializable]
    public class MxVerifyFieldSearchStringException : MxException
    {
        public MxVerifyFieldSearchStringException() : this("") { }

        public MxVerifyFieldSearchStringException(string sDetail)
        {
            this.key = "VerifyFieldSearchStringException";
            base.Init(sDetail);
        }
    }

    /// <summary>
    /// Members get 0, 1 and 2 in declaration order, so inserting a member ahead of Error shifts
    /// Error's number, and anything storing or comparing those numbers would change meaning.
    /// </summary>
    public enum LogItemType
    {
        /// <summary>
        /// Information is the zero value and therefore the default, which a LogItemEventArgs
        /// reports until Type is set.
        /// </summary>
        Information,
        Warning,
        Error
    }

    /// <summary>An entry for the log: its kind and its text.</summary>
    public class LogItemEventArgs : EventArgs
    {
        public LogItemType Type { get; set; }
        /// <summary>
        /// Message starts out null; nothing here requires it to be set before the event arguments
        /// are passed on.
        /// </summary>
        public string Message { get; set; }
    }
}
